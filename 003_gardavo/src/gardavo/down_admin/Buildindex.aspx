<%@ Page Language="c#" AutoEventWireup="false" Inherits="lorravio.down_admin.Buildindex" %>
<html><head><meta http-equiv="Content-Type" content="text/html; charset=utf-8"><title>生成首页</title></head><body><form runat="server"></form></body></html>
