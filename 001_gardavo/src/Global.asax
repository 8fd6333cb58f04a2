<%@ Application Inherits="gardavo.Global" %>
