<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.update" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>update</title></head>
<body><form runat="server"><asp:Button id="Button1" runat="server" Text="建表" /></form></body></html>
