// Stand-in for the FreeTextBox rich-text editor control (FreeTextBox.dll), which is not to be had here:
// a server control with Text, rendered and posted back as a plain textarea.
namespace FreeTextBoxControls
{
	public class FreeTextBox : System.Web.UI.WebControls.TextBox
	{
		public FreeTextBox() { TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine; Rows = 12; Columns = 70; }
	}
}
