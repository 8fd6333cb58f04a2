<%@ Control Language="c#" AutoEventWireup="false" Inherits="gardavo.left" %>
<table width=180 border=0 cellpadding=0 cellspacing=0>
<tr><th>网站公告</th></tr><tr><td><%=affiche%></td></tr>
<tr><th>网站统计</th></tr><tr><td><%=totaldata%></td></tr>
<tr><th>热门下载</th></tr><tr><td><table><%=hotdown%></table></td></tr>
<tr><th>推荐下载</th></tr><tr><td><table><%=cmddown%></table></td></tr>
</table>
