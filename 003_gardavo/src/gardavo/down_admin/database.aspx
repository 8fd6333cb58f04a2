<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.database" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<p><%=datasize%></p>
<asp:Button id="backto" runat="server" Text="备份数据库" />
<asp:Panel id="showdel" runat="server" Visible="False"><%=downchar%> <asp:Button id="deldata" runat="server" Text="删除备份" /> <asp:Button id="Button1" runat="server" Text="还原数据库" /></asp:Panel>
</form></body></html>
