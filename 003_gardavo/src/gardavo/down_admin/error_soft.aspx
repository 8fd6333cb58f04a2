<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down_admin.error_soft" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>管理</title></head>
<body><form runat="server">
<asp:DataGrid id="allsoft" runat="server" AutoGenerateColumns="False" DataKeyField="id" AllowPaging="True" AllowCustomPaging="True" PageSize="10" PagerStyle-Mode="NumericPages" OnEditCommand="soft_edit" OnDeleteCommand="soft_delete" OnPageIndexChanged="change_page" OnItemCreated="pageset">
<Columns>
<asp:BoundColumn DataField="soft_name" HeaderText="软件名称" />
<asp:BoundColumn DataField="addtime" HeaderText="更新时间" DataFormatString="{0:yyyy-MM-dd}" />
<asp:BoundColumn DataField="typename" HeaderText="分类" />
<asp:BoundColumn DataField="errormsg" HeaderText="错误信息" />
<asp:BoundColumn DataField="sort" HeaderText="栏目" />
<asp:ButtonColumn Text="已修复" CommandName="Edit" HeaderText="修复" />
<asp:ButtonColumn Text="删除" CommandName="Delete" HeaderText="删除" />
</Columns></asp:DataGrid>
</form></body></html>
