<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.article" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>软件下载</title></head>
<body><form runat="server"><uc:top runat="server" />
<table width=760 align=center border=0><tr><td valign=top>
<h3><%=text1%></h3>
<asp:DataGrid id="articlelist" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnPageIndexChanged="change_page" OnItemCreated="pageset" Width="100%"><Columns>
<asp:TemplateColumn HeaderText="文章标题"><ItemTemplate><a href='article_show.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# DataBinder.Eval(Container.DataItem,"article_name") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="addtime" HeaderText="发表时间" DataFormatString="{0:yyyy-MM-dd}" />
<asp:BoundColumn DataField="look_count" HeaderText="浏览" />
<asp:TemplateColumn HeaderText="难度"><ItemTemplate><img src='images/<%# DataBinder.Eval(Container.DataItem,"difficulty") %>'></ItemTemplate></asp:TemplateColumn>
</Columns></asp:DataGrid>
</td><td valign=top width=200><b>热门文章</b><br><%=text2%><b>推荐文章</b><br><%=text3%></td></tr></table>
<uc:foot runat="server" /></form></body></html>
