<%@ Control Language="c#" AutoEventWireup="false" Inherits="lorravio.search" %>
<asp:TextBox id="key_word" runat="server" />
<asp:DropDownList id="search_type" runat="server"><asp:ListItem Value="1">软件</asp:ListItem><asp:ListItem Value="2">文章</asp:ListItem></asp:DropDownList>
<asp:ImageButton id="search1" runat="server" ImageUrl="images/search.gif" AlternateText="搜索" OnClientClick="return Page_ClientValidate();" />
<asp:RequiredFieldValidator id="checkwd" runat="server" ControlToValidate="key_word" ErrorMessage="请输入关键字" />
<asp:CustomValidator id="Cv_id" runat="server" ErrorMessage="关键字不能含有%或," />
<asp:ValidationSummary id="show_error" runat="server" ShowMessageBox="True" ShowSummary="False" />
