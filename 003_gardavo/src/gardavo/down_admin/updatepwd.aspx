<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.updatepwd" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
原密码: <asp:TextBox id="oldpwd" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator id="Requiredfieldvalidator1" runat="server" ControlToValidate="oldpwd" ErrorMessage="请输入原密码" /><br>
新密码: <asp:TextBox id="pwd1" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator id="Requiredfieldvalidator2" runat="server" ControlToValidate="pwd1" ErrorMessage="请输入新密码" /><br>
确认新密码: <asp:TextBox id="pwd2" runat="server" TextMode="Password" />
<asp:CompareValidator id="CompareValidator1" runat="server" ControlToValidate="pwd2" ControlToCompare="pwd1" ErrorMessage="两次输入的新密码不一致" /><br>
<asp:Button id="login" runat="server" Text="修改" />
<asp:ValidationSummary id="ValidationSummary1" runat="server" ShowMessageBox="True" ShowSummary="False" />
</form></body></html>
