<%@ Control %>
<TABLE width=760 border=0 align=center cellPadding=0 cellSpacing=1 class="search"><TR><TD>&nbsp;&nbsp;&nbsp;<A class='ToolBarLink' href='../index.aspx'>首 页</A></TD></TR></TABLE>
