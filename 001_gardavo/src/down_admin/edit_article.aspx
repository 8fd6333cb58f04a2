<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.edit_article" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
栏目: <asp:DropDownList id="article_sort" runat="server" /><br>
标题: <asp:TextBox id="article_name" runat="server" />
<asp:RequiredFieldValidator id="checkname" runat="server" ControlToValidate="article_name" ErrorMessage="标题不能为空" />
<asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="标题有误" /><br>
难度: <asp:DropDownList id="article_garde" runat="server"><asp:ListItem Value="1">一星</asp:ListItem><asp:ListItem Value="2">二星</asp:ListItem><asp:ListItem Value="3">三星</asp:ListItem><asp:ListItem Value="4">四星</asp:ListItem><asp:ListItem Value="5">五星</asp:ListItem></asp:DropDownList><br>
正文: <asp:TextBox id="body" runat="server" TextMode="MultiLine" Rows="10" Columns="60" />
<asp:RequiredFieldValidator id="checkbody" runat="server" ControlToValidate="body" ErrorMessage="正文不能为空" /><br>
<asp:Button id="add_arti" runat="server" Text="保存" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
</form></body></html>
