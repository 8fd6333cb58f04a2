<%@ Page Language="c#" AutoEventWireup="false" Inherits="lorravio.xml" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>XML</title></head>
<body><form runat="server"><asp:Panel id="Panel1" runat="server">
文件名: <asp:TextBox id="xml_name" runat="server" />
<asp:RequiredFieldValidator id="nameisnull" runat="server" ControlToValidate="xml_name" ErrorMessage="文件名不能为空" />
<asp:RegularExpressionValidator id="nameisfull" runat="server" ControlToValidate="xml_name" ValidationExpression="^[\w-]+\.xml$" ErrorMessage="文件名须为 *.xml" /><br>
价格: <asp:TextBox id="T_price" runat="server" /> <asp:RequiredFieldValidator id="priceisnull" runat="server" ControlToValidate="T_price" ErrorMessage="价格不能为空" /><br>
涨跌: <asp:TextBox id="T_change" runat="server" /> <asp:RequiredFieldValidator id="ckchange" runat="server" ControlToValidate="T_change" ErrorMessage="涨跌不能为空" /><br>
成交量: <asp:TextBox id="T_volume" runat="server" /> <asp:RequiredFieldValidator id="ck_volume" runat="server" ControlToValidate="T_volume" ErrorMessage="成交量不能为空" /><br>
<asp:Button id="Button1" runat="server" Text="添加" /> <asp:Button id="look" runat="server" Text="查看" CausesValidation="False" />
<asp:ValidationSummary id="ValidationSummary1" runat="server" ShowMessageBox="True" ShowSummary="False" />
</asp:Panel><asp:Label id="Label1" runat="server" /></form></body></html>
