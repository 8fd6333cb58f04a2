<%@ Control Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.left" %>
<table width=150 border=0>
<tr><th>栏目管理</th></tr>
<tr><td><a href="admin_sort.aspx" target="main">栏目管理</a></td></tr>
<tr><th>软件管理</th></tr>
<tr><td><a href="sort_list.aspx" target="main">添加软件</a></td></tr>
<tr><td><a href="admin_soft.aspx" target="main">软件管理</a></td></tr>
<tr><td><a href="error_soft.aspx" target="main">报错软件</a></td></tr>
<tr><th>文章管理</th></tr>
<tr><td><a href="add_article.aspx" target="main">添加文章</a></td></tr>
<tr><td><a href="admin_article.aspx" target="main">文章管理</a></td></tr>
<tr><td><a href="admin_refer.aspx" target="main">回复管理</a></td></tr>
<tr><th>网站设置</th></tr>
<tr><td><a href="admin_basic.aspx" target="main">基本设置</a></td></tr>
<tr><td><a href="edit_about.aspx" target="main">关于本站</a></td></tr>
<tr><td><a href="edit_annou.aspx" target="main">下载声明</a></td></tr>
<tr><td><a href="edit_upload.aspx" target="main">发布说明</a></td></tr>
<tr><td><a href="edit_AD.aspx" target="main">广告业务</a></td></tr>
<tr><td><a href="edit_error.aspx" target="main">错误页面</a></td></tr>
<tr><td><a href="edit_searchwd.aspx" target="main">搜索关键字</a></td></tr>
<tr><td><a href="admin_adrotator.aspx" target="main">广告管理</a></td></tr>
<tr><td><a href="Buildindex.aspx" target="main">生成首页</a></td></tr>
<tr><th>系统管理</th></tr>
<tr><td><a href="lockip.aspx" target="main">IP 锁定</a></td></tr>
<tr><td><a href="log_look.aspx" target="main">登录日志</a></td></tr>
<tr><td><a href="database.aspx" target="main">数据库备份</a></td></tr>
<tr><td><a href="server_check.aspx" target="main">服务器信息</a></td></tr>
<tr><td><a href="updatepwd.aspx" target="main">修改密码</a></td></tr>
<tr><td><a href="exit.aspx" target="_top">退出</a></td></tr>
</table>
