<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_article" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
栏目: <asp:DropDownList id="article_sort" runat="server" /> 关键字: <asp:TextBox id="keyword" runat="server" />
<asp:Button id="add_article" runat="server" Text="搜索" /> <asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="关键字有非法字符" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
<asp:DataGrid id="allsoft" runat="server" AutoGenerateColumns="False" DataKeyField="id" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnDeleteCommand="soft_delete" OnPageIndexChanged="change_page">
<Columns>
<asp:TemplateColumn HeaderText="选择"><ItemTemplate><asp:CheckBox id="selects" runat="server" /><asp:Label id="seleid" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container.DataItem,"id") %>' /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="标题"><ItemTemplate><a href='edit_article.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# DataBinder.Eval(Container.DataItem,"article_name") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="sort" HeaderText="栏目" />
<asp:BoundColumn DataField="look_count" HeaderText="浏览" />
<asp:BoundColumn DataField="addtime" HeaderText="发表时间" />
<asp:TemplateColumn HeaderText="推荐"><ItemTemplate><a href='commend.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>' target=_blank><%# DataBinder.Eval(Container.DataItem,"iscmd") %></a></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
<asp:Button id="selectall" runat="server" Text="全选" CausesValidation="False" /> <asp:Button id="deleteall" runat="server" Text="删除所选" CausesValidation="False" />
</form></body></html>
