<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>软件下载</title></head>
<body><form runat="server"><uc:top runat="server" />
<table width=760 align=center border=0><tr><td valign=top>
<h3><%=text1%></h3>
<table><tr><%=output%></tr></table>
<asp:DataGrid id="softlist" runat="server" AutoGenerateColumns="False" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnPageIndexChanged="change_page" OnItemCreated="pageset" Width="100%"><Columns>
<asp:TemplateColumn HeaderText="软件名称"><ItemTemplate><a href='show.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# DataBinder.Eval(Container.DataItem,"soft_names") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="addtime" HeaderText="更新时间" DataFormatString="{0:yyyy-MM-dd}" />
<asp:BoundColumn DataField="softsize" HeaderText="大小" />
<asp:TemplateColumn HeaderText="等级"><ItemTemplate><img src='images/<%# DataBinder.Eval(Container.DataItem,"soft_garde") %>'></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="from_type" HeaderText="类别" />
</Columns></asp:DataGrid>
</td><td valign=top width=200><b>热门下载</b><table><%=hotdown%></table></td></tr></table>
<uc:foot runat="server" /></form></body></html>
