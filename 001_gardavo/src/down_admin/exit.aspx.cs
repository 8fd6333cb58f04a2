/*
 * Logs the admin out by clearing the two session values that the admin pages check, then redirects
 * to default.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace gardavo.down_admin {
    public class exit : System.Web.UI.Page {
        private void Page_Load(object sender, System.EventArgs e) {
            // Only these two keys are cleared; the rest of the session remains.
            Session["username"] = null;
            Session["ispass"] = null;
            Response.Redirect("default.aspx");
        }

        protected override void OnInit(EventArgs e) {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
