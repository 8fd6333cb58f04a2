<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.lockip" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:DataGrid id="allip" runat="server" AutoGenerateColumns="False" DataKeyField="id" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnDeleteCommand="allip_delete" OnPageIndexChanged="change_page" OnItemCreated="pageset">
<Columns>
<asp:BoundColumn DataField="ip" HeaderText="锁定的 IP" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
IP: <asp:TextBox id="ipaddress" runat="server" /> <asp:Button id="add_ip" runat="server" Text="锁定" ValidationGroup="add" />
<asp:RequiredFieldValidator id="checkname" runat="server" ValidationGroup="add" ControlToValidate="ipaddress" ErrorMessage="请输入 IP" />
<asp:RegularExpressionValidator id="RegularExpressionValidator1" runat="server" ValidationGroup="add" ControlToValidate="ipaddress" ValidationExpression="^((25[0-5]|2[0-4][0-9]|1?[0-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1?[0-9]?[0-9])$" ErrorMessage="IP 格式不正确" />
<asp:CustomValidator id="Cv_id" runat="server" ValidationGroup="add" ErrorMessage="此 IP 已被锁定" />
<asp:ValidationSummary id="show_error" runat="server" ValidationGroup="add" ShowMessageBox="True" ShowSummary="False" />
</form></body></html>
