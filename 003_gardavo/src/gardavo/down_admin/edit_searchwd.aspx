<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.edit_searchwd" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
关键字: <asp:TextBox id="keywords" runat="server" /><br>
网站描述: <asp:TextBox id="description" runat="server" /><br>
隐藏关键字: <asp:TextBox id="hidewords" runat="server" /><br>
标题: <asp:TextBox id="title_words" runat="server" /><br>
<asp:Button id="updata" runat="server" Text="保存" />
</form></body></html>
