<%@ Page Language="c#" AutoEventWireup="false" Inherits="lorravio.down_admin.write_xml" ContentType="text/xml" %>
