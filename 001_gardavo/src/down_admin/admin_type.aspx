<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_type" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<h3><%=out_text%></h3>
<asp:DataGrid id="typelist" runat="server" AutoGenerateColumns="False" DataKeyField="id" OnEditCommand="type_edit" OnCancelCommand="type_cancel" OnUpdateCommand="type_update" OnDeleteCommand="type_delete">
<Columns>
<asp:BoundColumn DataField="type_name" HeaderText="分类名称" />
<asp:BoundColumn DataField="soft_count" HeaderText="软件数" ReadOnly="True" />
<asp:EditCommandColumn EditText="改名" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
分类名称: <asp:TextBox id="typename" runat="server" />
<asp:Button id="add_type" runat="server" Text="添加分类" ValidationGroup="add" />
<asp:RequiredFieldValidator id="checkname" runat="server" ValidationGroup="add" ControlToValidate="typename" ErrorMessage="分类名称不能为空" />
<asp:CustomValidator id="Cv_id" runat="server" ValidationGroup="add" ErrorMessage="分类名称有误" />
<asp:ValidationSummary id="show_error" runat="server" ValidationGroup="add" ShowMessageBox="True" ShowSummary="False" />
</form></body></html>
