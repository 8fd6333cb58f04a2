<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.admin_basic" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server" enctype="multipart/form-data">
网站地址: <asp:TextBox id="webname" runat="server" />
<asp:RequiredFieldValidator id="checkname" runat="server" ControlToValidate="webname" ErrorMessage="网站地址不能为空" /><br>
E-mail: <asp:TextBox id="email" runat="server" /><br>
网站名称: <asp:TextBox id="thisname" runat="server" /><br>
LOGO: <asp:TextBox id="LOGO" runat="server" /> <asp:LinkButton id="up_logo" runat="server" CausesValidation="False">上传LOGO</asp:LinkButton><br>
BANNER: <asp:TextBox id="BANNER" runat="server" /> <asp:LinkButton id="loadbanner" runat="server" CausesValidation="False">上传BANNER</asp:LinkButton><br>
<asp:Panel id="up_file" runat="server" Visible="False"><input type="file" id="upfile" runat="server" /> <asp:Button id="upload" runat="server" Text="上传LOGO" CausesValidation="False" /></asp:Panel>
公告: <asp:TextBox id="affiche" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /><br>
QQ: <asp:TextBox id="QQ" runat="server" /><br>
电话: <asp:TextBox id="tel" runat="server" /><br>
欢迎词: <asp:TextBox id="wel_word" runat="server" /><br>
<asp:Button id="up_basic" runat="server" Text="保存" />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
</form></body></html>
