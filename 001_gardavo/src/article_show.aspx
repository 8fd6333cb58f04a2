<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.article_show" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>软件下载</title></head>
<body><form runat="server"><uc:top runat="server" />
<table width=760 align=center border=0><tr><td valign=top>
<p><%=text1%></p>
<h3><%=articlenames%></h3><p>难度: <img src='images/<%=outgarde%>'></p>
<asp:Label id="article_body" runat="server" />
<table width="100%"><%=retext%></table>
<asp:TextBox id="body" runat="server" TextMode="MultiLine" Rows="5" Columns="60" />
<asp:RequiredFieldValidator id="RequiredFieldValidator1" runat="server" ControlToValidate="body" ErrorMessage="回复内容不能为空" />
<asp:Button id="Button1" runat="server" Text="回复" />
<asp:ValidationSummary id="ValidationSummary1" runat="server" ShowMessageBox="True" ShowSummary="False" />
</td><asp:Label id="Label1" runat="server" /></tr></table>
<asp:LinkButton id="close2" runat="server" CausesValidation="False">隐藏</asp:LinkButton>
<uc:foot runat="server" /></form></body></html>
