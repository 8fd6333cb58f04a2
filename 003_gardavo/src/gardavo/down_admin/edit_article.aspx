<%@ Page Language="c#" AutoEventWireup="false" ValidateRequest="false" Inherits="gardavo.down_admin.edit_article" %>
<%@ Register TagPrefix="FTB" Namespace="FreeTextBoxControls" Assembly="gardavo" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
栏目: <asp:DropDownList id="article_sort" runat="server" /><br>
标题: <asp:TextBox id="article_name" runat="server" />
<asp:RequiredFieldValidator id="checkname" runat="server" ControlToValidate="article_name" ErrorMessage="标题不能为空" />
<asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="标题有误" /><br>
难度: <asp:DropDownList id="article_garde" runat="server"><asp:ListItem Value="1">一星</asp:ListItem><asp:ListItem Value="2">二星</asp:ListItem><asp:ListItem Value="3">三星</asp:ListItem><asp:ListItem Value="4">四星</asp:ListItem><asp:ListItem Value="5">五星</asp:ListItem></asp:DropDownList><br>
正文: <FTB:FreeTextBox id="Body1" runat="server" />
<asp:RequiredFieldValidator id="checkbody" runat="server" ControlToValidate="Body1" ErrorMessage="正文不能为空" /><br>
<asp:CustomValidator id="Customvalidator1" runat="server" ErrorMessage="正文中含有非法字符" /><br>
<asp:Button id="add_arti" runat="server" Text="保存" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
</form></body></html>
