<%@ Page Language="c#" AutoEventWireup="false" Inherits="gardavo.down1" %>
