<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.add_downaddr" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:DataGrid id="addrlist" runat="server" AutoGenerateColumns="False" DataKeyField="id" OnEditCommand="addr_edit" OnUpdateCommand="addr_update" OnCancelCommand="addr_cancel" OnDeleteCommand="addr_delete" OnItemCreated="pageset">
<Columns>
<asp:TemplateColumn HeaderText="下载标记"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"down_text") %></ItemTemplate><EditItemTemplate>
<asp:TextBox id="Textbox2" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"down_text") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="下载地址"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"dwon_addr") %></ItemTemplate><EditItemTemplate>
<asp:TextBox id="Textbox1" runat="server" Width="300" Text='<%# DataBinder.Eval(Container.DataItem,"dwon_addr") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
下载标记: <asp:TextBox id="text1" runat="server" />
<asp:DropDownList id="down_head" runat="server"><asp:ListItem>http://</asp:ListItem><asp:ListItem>ftp://</asp:ListItem></asp:DropDownList><asp:TextBox id="web_address" runat="server" />
<asp:Button id="add_address" runat="server" Text="添加地址" ValidationGroup="add" />
<asp:RequiredFieldValidator id="checkname" runat="server" ValidationGroup="add" ControlToValidate="text1" ErrorMessage="下载标记不能为空" />
<asp:RequiredFieldValidator id="rgaddr" runat="server" ValidationGroup="add" ControlToValidate="web_address" ErrorMessage="下载地址不能为空" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" />
</form></body></html>
