<%@ Control %>
<table width=760 border=0 align=center cellpadding=0 cellspacing=0><tr><td align=center><a href='about.htm'>关于本站</a> - <a href='announce.htm'>下载声明</a> - <a href='upload.htm'>发布软件</a> - <a href='AD_about.htm'>广告业务</a></td></tr></table>
