<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin._default" %>
<%@ Register TagPrefix="uc" TagName="left" Src="left.ascx" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:Panel id="showlogin" runat="server" Visible="False">
管理员: <asp:TextBox id="name" runat="server" /> 密码: <asp:TextBox id="pwd" runat="server" TextMode="Password" />
<asp:Button id="login" runat="server" Text="登录" />
<asp:RequiredFieldValidator id="Requiredfieldvalidator1" runat="server" ControlToValidate="name" ErrorMessage="请输入用户名" />
<asp:RequiredFieldValidator id="Requiredfieldvalidator2" runat="server" ControlToValidate="pwd" ErrorMessage="请输入密码" />
<asp:ValidationSummary id="ValidationSummary1" runat="server" ShowMessageBox="True" ShowSummary="False" />
</asp:Panel>
<table width="100%"><tr><td valign=top width=160>
<asp:Panel id="leftshow" runat="server" Visible="False"><uc:left runat="server" /></asp:Panel>
</td><td valign=top>
<asp:Panel id="Panel1" runat="server" Visible="False"><uc:top runat="server" />
<iframe name="main" src="admin_sort.aspx" width="100%" height="600" frameborder=0></iframe></asp:Panel>
</td></tr></table>
</form></body></html>
