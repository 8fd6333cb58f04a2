<%@ Page Language="c#" AutoEventWireup="false" EnableEventValidation="false" Inherits="gardavo.search1" %>
<%@ Register TagPrefix="uc" TagName="top" Src="top.ascx" %>
<%@ Register TagPrefix="uc" TagName="foot" Src="foot.ascx" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>软件下载</title></head>
<body><form runat="server"><uc:top runat="server" />
<table width=760 align=center border=0><tr><td>
<asp:TextBox id="key_word" runat="server" />
<asp:DropDownList id="search_type" runat="server" onchange="loadsorts(this.value)"><asp:ListItem Value="0">-请选择-</asp:ListItem><asp:ListItem Value="1">软件</asp:ListItem><asp:ListItem Value="2">文章</asp:ListItem></asp:DropDownList>
<asp:DropDownList id="d_sort" runat="server" onchange="document.getElementById('sortvalue').value=this.value"><asp:ListItem Value="0">-请选择-</asp:ListItem></asp:DropDownList>
<input type="hidden" id="sortvalue" runat="server" value="0" />
<script>
function loadsorts(type){ var x=new XMLHttpRequest(); x.open("GET","writexml.aspx?id="+type,false); x.send(); var d=document.getElementById("d_sort"); d.options.length=0; d.options.add(new Option("-请选择-","0"));
 var rows=x.responseXML?x.responseXML.getElementsByTagName("row"):[]; for(var i=0;i<rows.length;i++) d.options.add(new Option(rows[i].getElementsByTagName("sort")[0].textContent,rows[i].getElementsByTagName("id")[0].textContent)); document.getElementById("sortvalue").value="0"; }
</script>
<asp:ImageButton id="search" runat="server" ImageUrl="images/search.gif" AlternateText="搜索" OnClientClick="return Page_ClientValidate();" />
<asp:RequiredFieldValidator id="checkwd" runat="server" ControlToValidate="key_word" ErrorMessage="请输入关键字" />
<asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="关键字不能含有空格、,或%" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
<asp:CustomValidator id="Customvalidator1" runat="server" ErrorMessage="请选择搜索类型" />
<asp:DataGrid id="softlist" runat="server" AutoGenerateColumns="False" Width="100%" Visible="False"><Columns>
<asp:TemplateColumn HeaderText="软件名称"><ItemTemplate><a href='show.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# DataBinder.Eval(Container.DataItem,"soft_names") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="addtime" HeaderText="更新时间" DataFormatString="{0:yyyy-MM-dd}" />
<asp:BoundColumn DataField="softsize" HeaderText="大小" />
<asp:TemplateColumn HeaderText="等级"><ItemTemplate><img src='images/<%# DataBinder.Eval(Container.DataItem,"soft_garde") %>'></ItemTemplate></asp:TemplateColumn>
</Columns></asp:DataGrid>
<asp:DataGrid id="articles" runat="server" AutoGenerateColumns="False" Width="100%" Visible="False"><Columns>
<asp:TemplateColumn HeaderText="文章标题"><ItemTemplate><a href='article_show.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# DataBinder.Eval(Container.DataItem,"article_name") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="addtime" HeaderText="发表时间" DataFormatString="{0:yyyy-MM-dd}" />
<asp:BoundColumn DataField="look_count" HeaderText="浏览" />
<asp:TemplateColumn HeaderText="难度"><ItemTemplate><img src='images/<%# DataBinder.Eval(Container.DataItem,"difficulty") %>'></ItemTemplate></asp:TemplateColumn>
</Columns></asp:DataGrid>
</td></tr></table>
<uc:foot runat="server" /></form></body></html>
