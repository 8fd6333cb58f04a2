<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.sort_list" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<table><tr><td valign=top><table><%=out_sort%></table></td>
<td valign=top><iframe name="frame1" id="frame1" width=400 height=400 frameborder=0></iframe></td></tr></table>
</form></body></html>
