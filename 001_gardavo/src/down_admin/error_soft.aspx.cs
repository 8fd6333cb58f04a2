/*
 * Lists rows of the soft table whose errormsg is not empty, joined to their sort name and newest
 * first, in a paged DataGrid. The admin can delete a row or clear its error. allsoftbind reads one
 * page into the curdata table, starting at startIndex, and reads the whole result into tb1 just to
 * count the rows. soft_delete, soft_edit and change_page each set startIndex from the grid's page
 * index and rebind, and pageset relabels the pager.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace gardavo.down_admin {
    public class error_soft : System.Web.UI.Page {
        protected OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.Web.HttpContext.Current.Server.MapPath("../" + ConfigurationSettings.AppSettings["SqlConn"]));
        protected System.Data.DataSet ds = new System.Data.DataSet();
        protected other ubbid = new other();
        protected System.Web.UI.WebControls.DataGrid allsoft;
        protected System.Data.OleDb.OleDbCommand cmd;
        protected System.Data.OleDb.OleDbDataReader dr;
        protected System.Data.OleDb.OleDbDataAdapter adcmd;
        protected string sql;
        /// <summary>
        /// Row offset of the page to show; it starts at 0 on every request and is set from
        /// CurrentPageIndex before each rebind.
        /// </summary>
        protected int startIndex = 0;
        protected int i;

        private void Page_Load(object sender, System.EventArgs e) {
            if (ubbid.check_ip(ubbid.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            else if (ubbid.checkadmin(Session["username"], Session["ispass"]) == false) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");

                Response.End();
            }
            if ( !this.IsPostBack) {
                allsoftbind();
            }
        }

        private void allsoftbind() {
            sql = "select a.id as id,a.soft_names as soft_name,a.addtime as addtime,a.from_type as typename,a.errormsg as errormsg,b.sort as sort from soft a,sorts b where a.from_sortid=b.id and errormsg<>'' order by a.addtime desc";
            Con.Open();
            adcmd = new OleDbDataAdapter(sql, Con);
            // Skips startIndex rows and keeps at most PageSize rows; with 10 per page and page
            // index 2, startIndex is 20 and rows 21 to 30 are kept. The adapter opens and closes a
            // closed connection itself.
            adcmd.Fill(ds, startIndex, allsoft.PageSize, "curdata");
            // The full result is read only so that VirtualItemCount can drive the pager.
            adcmd.Fill(ds, "tb1");
            Con.Close();
            allsoft.VirtualItemCount = ds.Tables["tb1"].Rows.Count;
            // If the offset is at or past the row count, the grid steps back one page and refills.
            // For example, 10 per page and the last of 21 rows deleted leaves 20 rows and
            // startIndex 20. curdata is empty then, so the refill holds only the previous page.
            if (startIndex > 0 && startIndex >= allsoft.VirtualItemCount) { allsoft.CurrentPageIndex--; startIndex -= allsoft.PageSize; adcmd.Fill(ds, startIndex, allsoft.PageSize, "curdata"); }
            this.allsoft.DataSource = ds.Tables["curdata"];
            this.allsoft.DataBind();
        }

        public void soft_delete(Object sender, DataGridCommandEventArgs e) {
            // The row key comes from DataKeys at the clicked item's index, and the (int) cast
            // needs it to be a 32-bit integer.
            sql = "delete from soft where id=" + (int) allsoft.DataKeys[e.Item.ItemIndex] + "";
            cmd = new OleDbCommand(sql, Con);
            Con.Open();
            cmd.ExecuteNonQuery();
            // Removes the download addresses of the deleted row on the same open connection.
            sql = "delete from down_addr where from_softid=" + (int) allsoft.DataKeys[e.Item.ItemIndex] + "";
            cmd = new OleDbCommand(sql, Con);
            cmd.ExecuteNonQuery();
            Con.Close();
            // Recomputes the offset so the grid stays on the current page after the row is
            // removed, or on the page before when it was the last row of its page.
            startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
            allsoftbind();
        }

        public void soft_edit(Object sender, DataGridCommandEventArgs e) {
            // Clearing errormsg takes the row out of this list, since the query keeps only rows
            // with errormsg<>''.
            sql = "update soft set errormsg='' where id=" + (int) allsoft.DataKeys[e.Item.ItemIndex] + "";
            cmd = new OleDbCommand(sql, Con);
            Con.Open();
            cmd.ExecuteNonQuery();
            Con.Close();
            startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
            allsoftbind();
        }

        /// <summary>
        /// Relabels the pager row: adds a label with the page count, wraps each page link in
        /// brackets and puts text around the current page number. The loop steps by 2 to skip the
        /// separators between pager controls.
        /// </summary>
        public void pageset(Object sender, DataGridItemEventArgs e) {
            switch (e.Item.ItemType) {
                case ListItemType.Pager: {
                    TableCell tc = (TableCell) e.Item.Controls[0];
                    Label mylabel = new Label();
                    mylabel.EnableViewState = false;
                    tc.Controls.Add(mylabel);
                    mylabel.Text = "&nbsp;&nbsp;&nbsp;&nbsp;共有" + allsoft.PageCount + "页";
                    for (int i = 0; i < tc.Controls.Count; i += 2) {
                        object myobj = tc.Controls[i];
                        if (myobj is LinkButton) {
                            LinkButton myButton = (LinkButton) myobj;
                            myButton.Text = "[" + myButton.Text + "]";
                        }
                        else {
                            Label myLabel = (Label) myobj;
                            myLabel.Text = "第" + myLabel.Text + "页";
                        }
                    }
                    break;
                }
            }

        }
        /// <summary>
        /// Moves the grid to the chosen page, turns it into a row offset and reloads that page.
        /// </summary>
        public void change_page(Object sender, DataGridPageChangedEventArgs e) {
            allsoft.CurrentPageIndex = e.NewPageIndex;
            startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
            allsoftbind();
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
