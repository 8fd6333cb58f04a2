<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.log_look" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:Label id="logshow" runat="server" /><br>
<asp:Button id="clear_log" runat="server" Text="清空日志" />
</form></body></html>
