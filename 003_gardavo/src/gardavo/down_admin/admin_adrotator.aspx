<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_adrotator" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<p>广告管理</p>
</form></body></html>
