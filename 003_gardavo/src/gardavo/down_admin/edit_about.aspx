<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.edit_about" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:TextBox id="body" runat="server" TextMode="MultiLine" Rows="12" Columns="70" /><br>
<asp:Button id="updates" runat="server" Text="保存" />
</form></body></html>
