<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.index" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="left" Src="left.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>首页</title></head>
<body><form runat="server">
<uc:top runat="server" />
<table width=760 align=center border=0><tr><td valign=top width=180><uc:left runat="server" /></td><td valign=top>
<asp:TextBox id="key_word" runat="server" />
<asp:DropDownList id="search_type" runat="server"><asp:ListItem Value="1">软件</asp:ListItem><asp:ListItem Value="2">文章</asp:ListItem></asp:DropDownList>
<asp:ImageButton id="search" runat="server" ImageUrl="images/search.gif" AlternateText="搜索" OnClientClick="return Page_ClientValidate();" />
<asp:RequiredFieldValidator id="checkwd" runat="server" ControlToValidate="key_word" ErrorMessage="请输入关键字" />
<asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="关键字不能含有%或," />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
<table width="100%" border=0><tr><%=select%></tr></table>
</td></tr></table>
<uc:foot runat="server" />
</form></body></html>
