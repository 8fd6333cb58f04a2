<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.server_check" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:Label id="ouput" runat="server" />
</form></body></html>
