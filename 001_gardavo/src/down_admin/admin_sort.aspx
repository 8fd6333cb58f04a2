<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_sort" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:DataGrid id="sortlist" runat="server" AutoGenerateColumns="False" DataKeyField="id" OnEditCommand="sort_edit" OnCancelCommand="sort_cancel" OnUpdateCommand="sort_update" OnDeleteCommand="sort_delete">
<Columns>
<asp:TemplateColumn HeaderText="序号"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"listid") %></ItemTemplate><EditItemTemplate>
<asp:TextBox id="Textbox2" runat="server" Width="40" Text='<%# DataBinder.Eval(Container.DataItem,"listid") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="栏目名称"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"sort") %></ItemTemplate><EditItemTemplate>
<asp:TextBox id="sortname" runat="server" Text='<%# DataBinder.Eval(Container.DataItem,"sort") %>' /></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="类型"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"typename") %></ItemTemplate><EditItemTemplate>
<asp:DropDownList id="type2" runat="server"><asp:ListItem Value="1">软件</asp:ListItem><asp:ListItem Value="2">文章</asp:ListItem></asp:DropDownList></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="状态"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"statename") %></ItemTemplate><EditItemTemplate>
<asp:DropDownList id="Dropdownlist1" runat="server"><asp:ListItem Value="0">不启用</asp:ListItem><asp:ListItem Value="1">仅显示在导航条</asp:ListItem><asp:ListItem Value="3">完全启用</asp:ListItem></asp:DropDownList></EditItemTemplate></asp:TemplateColumn>
<asp:EditCommandColumn EditText="编辑" UpdateText="更新" CancelText="取消" HeaderText="编辑" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
栏目名称: <asp:TextBox id="sort_name" runat="server" />
<asp:DropDownList id="type1" runat="server"><asp:ListItem Value="1">软件</asp:ListItem><asp:ListItem Value="2">文章</asp:ListItem></asp:DropDownList>
<asp:Button id="add_sort" runat="server" Text="添加栏目" ValidationGroup="add" />
<asp:RequiredFieldValidator id="checkname" runat="server" ValidationGroup="add" ControlToValidate="sort_name" ErrorMessage="栏目名称不能为空" />
<asp:CustomValidator id="Cv_id" runat="server" ValidationGroup="add" ErrorMessage="栏目名称有误" />
<asp:ValidationSummary id="show_error" runat="server" ValidationGroup="add" ShowMessageBox="True" ShowSummary="False" /><br>
<asp:Button id="updatop" runat="server" Text="更新导航条" CausesValidation="False" />
</form></body></html>
