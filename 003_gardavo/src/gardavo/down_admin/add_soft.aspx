<%@ Page Language="c#" AutoEventWireup="false" ValidateRequest="false" EnableEventValidation="false" Inherits="gardavo.down_admin.add_soft" %>
<%@ Register TagPrefix="FTB" Namespace="FreeTextBoxControls" Assembly="gardavo" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server" enctype="multipart/form-data">
栏目: <asp:DropDownList id="soft_sort" runat="server" onchange="loadtypes(this.value,'softtype',0)" />
<asp:RequiredFieldValidator id="RequiredFieldValidator10" runat="server" ControlToValidate="soft_sort" ErrorMessage="请选择栏目" /><br>
分类: <asp:DropDownList id="softtype" runat="server" onchange="settype(this)" />
<asp:CustomValidator id="checktype" runat="server" ControlToValidate="softtype" ValidateEmptyText="true" ClientValidationFunction="hastype" ErrorMessage="请选择分类" />
<input type="hidden" id="sortvalue" runat="server" value="0" /><input type="hidden" id="sorttext" runat="server" /><br>
软件名称: <asp:TextBox id="softname" runat="server" />
<asp:RequiredFieldValidator id="checkname" runat="server" ControlToValidate="softname" ErrorMessage="软件名称不能为空" /><br>
大小: <asp:TextBox id="softsize" runat="server" />
<asp:RequiredFieldValidator id="softsizes" runat="server" ControlToValidate="softsize" ErrorMessage="软件大小不能为空" />
<asp:RegularExpressionValidator id="size1" runat="server" ControlToValidate="softsize" ValidationExpression="^\d+(\.\d+)?\s*([KkMmGg][Bb]?|[Bb])?$" ErrorMessage="软件大小格式不正确,如 2MB" /><br>
更新日期: <asp:TextBox id="add_time" runat="server" />
<asp:RequiredFieldValidator id="addtime3" runat="server" ControlToValidate="add_time" ErrorMessage="更新日期不能为空" /> <asp:RequiredFieldValidator id="rgtime" runat="server" Text="*" Display="Dynamic" ControlToValidate="add_time" />
<asp:RegularExpressionValidator id="regaddtime" runat="server" ControlToValidate="add_time" ValidationExpression="^(\d{1,2}/\d{1,2}/\d{4}|\d{4}[-/]\d{1,2}[-/]\d{1,2})$" ErrorMessage="更新日期格式不正确" /><br>
等级: <asp:DropDownList id="soft_garde" runat="server"><asp:ListItem Value="1">一星</asp:ListItem><asp:ListItem Value="2">二星</asp:ListItem><asp:ListItem Value="3">三星</asp:ListItem><asp:ListItem Value="4">四星</asp:ListItem><asp:ListItem Value="5">五星</asp:ListItem></asp:DropDownList><br>
运行环境: <asp:CheckBoxList id="system_set" runat="server" RepeatDirection="Horizontal"><asp:ListItem>Win9x</asp:ListItem><asp:ListItem>WinXP</asp:ListItem><asp:ListItem>Win2003</asp:ListItem><asp:ListItem>Linux</asp:ListItem></asp:CheckBoxList>
演示地址: <asp:TextBox id="show_addr" runat="server" />
<asp:RegularExpressionValidator id="rgemail" runat="server" ControlToValidate="show_addr" ValidationExpression="^(http://)?([\w-]+(\.[\w-]+)+(:\d+)?(/\S*)?)?$" ErrorMessage="演示地址格式不正确" /><br>
语言: <asp:TextBox id="language" runat="server" /><br>
作者: <asp:TextBox id="frame" runat="server" /><br>
授权: <asp:DropDownList id="soft_mode" runat="server"><asp:ListItem Value="免费">免费</asp:ListItem><asp:ListItem Value="共享">共享</asp:ListItem><asp:ListItem Value="商业">商业</asp:ListItem></asp:DropDownList><br>
解压密码: <asp:TextBox id="password" runat="server" /><br>
开发商: <asp:DropDownList id="test_out" runat="server"><asp:ListItem Value="国产软件">国产软件</asp:ListItem><asp:ListItem Value="国外软件">国外软件</asp:ListItem><asp:ListItem Value="汉化补丁">汉化补丁</asp:ListItem></asp:DropDownList><br>
介绍: <FTB:FreeTextBox id="Body1" runat="server" />
<asp:RequiredFieldValidator id="rebody" runat="server" ControlToValidate="Body1" ErrorMessage="软件介绍不能为空" /><br>
上传文件: <input type="file" id="upload" runat="server" /><br>
<asp:Button id="addsoft" runat="server" Text="保存" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
<script>
function loadtypes(sort,list,keep){ var x=new XMLHttpRequest(); x.open("GET","write_xml.aspx?id="+sort,false); x.send(); var d=document.getElementById(list); d.options.length=keep;
 var rows=x.responseXML?x.responseXML.getElementsByTagName("row"):[]; for(var i=0;i<rows.length;i++) d.options.add(new Option(rows[i].getElementsByTagName("type_name")[0].textContent,rows[i].getElementsByTagName("id")[0].textContent)); settype(d); }
function hastype(s,a){ a.IsValid=a.Value!=""; }
function settype(d){ var o=d.options[d.selectedIndex]; document.getElementById("sortvalue").value=o?o.value:"0"; var t=document.getElementById("sorttext"); if(t) t.value=o?o.text:""; }
</script>
<script>loadtypes(document.getElementById("soft_sort").value,"softtype",0);</script>
</form></body></html>
