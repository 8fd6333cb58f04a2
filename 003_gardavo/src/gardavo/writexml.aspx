<%@ Page Language="c#" AutoEventWireup="false" Inherits="lorravio.writexml" ContentType="text/xml" %>
