<%@ Page Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="left" Src="left.ascx" %>
<%@ Register TagPrefix="uc" TagName="search" Src="search.ascx" %>
<%@ Register TagPrefix="uc" TagName="index" Src="index.ascx" %>
<%@ Register TagPrefix="uc" TagName="leftarticle" Src="leftarticle.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>首页</title></head>
<body><form runat="server">
<uc:top runat="server" />
<table width=760 align=center border=0><tr><td valign=top width=180><uc:left runat="server" /><uc:leftarticle runat="server" /></td><td valign=top>
<uc:search id="search" runat="server" />
<uc:index runat="server" />
</td></tr></table>
<uc:foot runat="server" />
</form></body></html>
