<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.commend" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:RadioButtonList id="RadioButtonList1" runat="server" AutoPostBack="True"><asp:ListItem Value="1">推荐</asp:ListItem><asp:ListItem Value="0">不推荐</asp:ListItem></asp:RadioButtonList>
</form></body></html>
