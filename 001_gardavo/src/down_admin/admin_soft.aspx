<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_soft" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
栏目: <asp:DropDownList id="sort_list" runat="server" AutoPostBack="True" />
分类: <asp:DropDownList id="type_list" runat="server"><asp:ListItem Value="0">不限条件</asp:ListItem></asp:DropDownList>
关键字: <asp:TextBox id="keyword" runat="server" />
<asp:Button id="soft_list" runat="server" Text="搜索" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
<asp:DataGrid id="allsoft" runat="server" AutoGenerateColumns="False" DataKeyField="id" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnEditCommand="soft_edit" OnDeleteCommand="soft_delete" OnPageIndexChanged="change_page" OnItemCreated="pageset">
<Columns>
<asp:TemplateColumn HeaderText="选择"><ItemTemplate><asp:CheckBox id="selects" runat="server" /><asp:Label id="seleid" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container.DataItem,"id") %>' /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="soft_name" HeaderText="软件名称" />
<asp:BoundColumn DataField="addtime" HeaderText="更新时间" DataFormatString="{0:yyyy-MM-dd}" />
<asp:BoundColumn DataField="typename" HeaderText="分类" />
<asp:BoundColumn DataField="sort" HeaderText="栏目" />
<asp:TemplateColumn HeaderText="推荐"><ItemTemplate><a href='cmdsoft.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>' target=_blank><%# DataBinder.Eval(Container.DataItem,"iscmd") %></a></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn Text="编辑" CommandName="Edit" HeaderText="编辑" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
<asp:Button id="select_all" runat="server" Text="全选" /> <asp:Button id="delall" runat="server" Text="删除所选" />
</form></body></html>
