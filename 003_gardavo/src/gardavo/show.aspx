<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.show" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>软件下载</title></head>
<body><form runat="server"><uc:top runat="server" />
<table width=760 align=center border=0><tr><td valign=top>
<asp:Repeater id="soft_show" runat="server"><ItemTemplate><table>
<tr><th colspan=2><%# DataBinder.Eval(Container.DataItem,"soft_names") %></th></tr>
<tr><td>类别:</td><td><%# DataBinder.Eval(Container.DataItem,"from_type") %></td></tr>
<tr><td>大小:</td><td><%# DataBinder.Eval(Container.DataItem,"softsize") %></td></tr>
<tr><td>更新时间:</td><td><%# DataBinder.Eval(Container.DataItem,"addtime","{0:yyyy-MM-dd}") %></td></tr>
<tr><td>等级:</td><td><img src='images/<%# DataBinder.Eval(Container.DataItem,"soft_garde") %>'></td></tr>
<tr><td>运行环境:</td><td><%# DataBinder.Eval(Container.DataItem,"system_set") %></td></tr>
<tr><td>语言:</td><td><%# DataBinder.Eval(Container.DataItem,"languages") %></td></tr>
<tr><td>授权:</td><td><%# DataBinder.Eval(Container.DataItem,"soft_mode") %></td></tr>
<tr><td>解压密码:</td><td><%# DataBinder.Eval(Container.DataItem,"pwd_word") %></td></tr>
<tr><td>开发商:</td><td><%# DataBinder.Eval(Container.DataItem,"outcome") %></td></tr>
<tr><td>下载次数:</td><td><%# DataBinder.Eval(Container.DataItem,"downcount") %></td></tr>
</table></ItemTemplate></asp:Repeater>
<p>演示地址: <a href='<%=show_addr%>'><%=show_addr%></a> 作者: <%=framer%></p>
<div><%=soft_introduce%></div>
<p><b>下载地址</b> <asp:LinkButton id="show_address" runat="server">检测下载主机</asp:LinkButton><br><%=writes%></p>
<asp:RadioButtonList id="RadioButtonList1" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="0" Selected="True">没有错误</asp:ListItem><asp:ListItem Value="1">下载地址无效</asp:ListItem><asp:ListItem Value="2">文件无法解压</asp:ListItem><asp:ListItem Value="3">含有病毒</asp:ListItem>
</asp:RadioButtonList><asp:Button id="senderror" runat="server" Text="报告错误" />
</td><td valign=top width=200><b>热门下载</b><table><%=hotdown%></table></td></tr></table>
<uc:foot runat="server" /></form></body></html>
