<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_refer" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
关键字: <asp:TextBox id="keyword" runat="server" /> <asp:Button id="add_article" runat="server" Text="搜索" /> <asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="关键字有非法字符" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
<asp:DataGrid id="allrevert" runat="server" AutoGenerateColumns="False" DataKeyField="id" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnDeleteCommand="re_delete" OnPageIndexChanged="change_page">
<Columns>
<asp:TemplateColumn HeaderText="选择"><ItemTemplate><asp:CheckBox id="selects" runat="server" /><asp:Label id="seleid" runat="server" Visible="False" Text='<%# DataBinder.Eval(Container.DataItem,"id") %>' /></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="回复内容"><ItemTemplate><span title='<%# DataBinder.Eval(Container.DataItem,"allbody") %>'><%# DataBinder.Eval(Container.DataItem,"rebody") %></span></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="retime" HeaderText="回复时间" />
<asp:BoundColumn DataField="ip" HeaderText="IP" />
<asp:BoundColumn DataField="article_name" HeaderText="文章" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
<asp:Button id="selectall" runat="server" Text="全选" CausesValidation="False" /> <asp:Button id="deleteall" runat="server" Text="删除所选" CausesValidation="False" />
</form></body></html>
