<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.WebForm1" %>
<html><head><title>WebForm1</title></head><body><form runat="server"></form></body></html>
