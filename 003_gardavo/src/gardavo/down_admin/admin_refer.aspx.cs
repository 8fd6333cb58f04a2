/*
 * Admin page that lists replies, from the revert table, together with the title of the article
 * each belongs to. Replies can be searched by body text, deleted one by one or deleted by ticked
 * checkboxes. allrevertbind handles paging, display trimming and recovery in a single retry loop,
 * and every handler sets the pageIndex row offset before calling it. Page_Load applies the same
 * locked-IP and admin checks as the other admin pages and binds only on first load.
 */
namespace gardavo.down_admin
{
    using lorravio.class_data;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class admin_refer : Basic_class
    {
        /// <summary>
        /// Row offset (PageSize * CurrentPageIndex). It is reset to 0 on each request, so handlers
        /// compute it before rebinding.
        /// </summary>
        protected int pageIndex = 0;
        protected Button add_article;
        protected Button deleteall;
        protected Button selectall;
        protected CustomValidator Cv_id;
        protected DataTable dt;
        protected DataRow drw;
        protected DataGrid allrevert;
        protected int i;
        protected string js;
        protected TextBox keyword;
        protected ValidationSummary show_error;
        protected string sql;
        protected TextBox Textbox1;
        protected other ubbid = new other();

        /// <summary>
        /// Search button handler. When validation passes, it rebinds from the first page with the
        /// keyword filter.
        /// </summary>
        private void add_article_Click(object sender, EventArgs e)
        {
            if (base.Page.IsValid)
            {
                this.allrevert.CurrentPageIndex = 0;
                this.allrevertbind();
            }
        }

        /// <summary>
        /// Builds the reply query, adding an optional LIKE parameter on the reply body, and then
        /// loops until a page binds. The connection is never opened here, so each Fill opens and
        /// closes it itself.
        /// </summary>
        private void allrevertbind()
        {
            this.sql = "select r.id as id,r.rebody as allbody,r.retime as retime,r.ip as ip,a.article_name as article_name from article a,revert r where r.fromid=a.id";
            if (this.keyword.Text.Trim().Length > 0)
            {
                this.sql = this.sql + " and r.rebody like @keyword";
            }
            this.sql = this.sql + " order by a.id";
            // The adapter, and its keyword parameter, are created once and reused on every pass of
            // the retry loop.
            this.Cmd = new SqlDataAdapter(this.sql, this.Con);
            if (this.keyword.Text.Trim().Length > 0)
            {
                this.Cmd.SelectCommand.Parameters.Add(new SqlParameter("@keyword", "%" + this.keyword.Text.Trim() + "%"));
            }
            while (true)
            {
                this.ds = new DataSet();
                this.dt = new DataTable();
                this.Cmd.Fill(this.ds, pageIndex, this.allrevert.PageSize, "thispage");
                this.Cmd.Fill(this.ds, "tb1");
                this.allrevert.VirtualItemCount = this.ds.Tables["tb1"].Rows.Count;
                // When the offset is at or past the row count, the code moves back one page and
                // restarts the loop with a fresh DataSet. With PageSize 10, offset 30 and 30 rows
                // left, the next pass uses offset 20.
                if ((pageIndex > 0) && (pageIndex >= this.allrevert.VirtualItemCount)) { this.allrevert.CurrentPageIndex--; pageIndex -= this.allrevert.PageSize; continue; }
                this.allrevert.DataSource = this.ds.Tables["thispage"];
                this.dt = this.ds.Tables["thispage"];
                // rebody holds the reply body cut to 18 characters for display, while allbody
                // keeps the full text. Article titles are cut in place to 18 characters. Neither
                // gets an ellipsis.
                this.dt.Columns.Add("rebody", typeof(string));
                this.i = 0;
                while (this.i < this.dt.Rows.Count)
                {
                    this.drw = this.dt.Rows[this.i];
                    if (this.drw["allbody"].ToString().Length > 18)
                    {
                        this.drw["rebody"] = this.drw["allbody"].ToString().Remove(18, this.drw["allbody"].ToString().Length - 18);
                    }
                    else
                    {
                        this.drw["rebody"] = this.drw["allbody"].ToString();
                    }
                    if (this.drw["article_name"].ToString().Length > 18)
                    {
                        this.drw["article_name"] = this.drw["article_name"].ToString().Remove(18, this.drw["article_name"].ToString().Length - 18);
                    }
                    this.i++;
                }
                // If binding throws, the loop steps back one page and retries. When it is already
                // on page 0, it writes a script that alerts and reloads the page, then leaves the
                // loop.
                try
                {
                    this.allrevert.DataBind();
                    break;
                }
                catch
                {
                    if (this.allrevert.CurrentPageIndex <= 0)
                    {
                        base.Response.Write("<script>alert(\"发生错误,页面将重新导向\");window.location.href='admin_refer.aspx';</script>");
                        break;
                    }
                    this.allrevert.CurrentPageIndex--;
                    pageIndex = this.allrevert.PageSize * this.allrevert.CurrentPageIndex;
                    continue;
                }
            }
            this.ds.Dispose();
        }

        /// <summary>
        /// Rejects a keyword that contains the words "and" or "or", matched case-sensitively on
        /// word boundaries, or that contains "%".
        /// </summary>
        private void Cv_id_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(this.keyword.Text, @"\b(and|or)\b") || (this.keyword.Text.IndexOf("%") >= 0))
            {
                args.IsValid = false;
            }
            else
            {
                args.IsValid = true;
            }
        }

        /// <summary>
        /// Deletes the ticked replies on the current page by a list of int-parsed ids. It then
        /// rebinds at the same page, and allrevertbind steps back if that page is now empty.
        /// </summary>
        private void deleteall_Click(object sender, EventArgs e)
        {
            string str = "";
            foreach (DataGridItem item in this.allrevert.Items)
            {
                CheckBox box = (CheckBox) item.FindControl("selects");
                if (box.Checked)
                {
                    if (str != "")
                    {
                        str = str + "," + int.Parse(((Label) item.FindControl("seleid")).Text);
                    }
                    else
                    {
                        str = int.Parse(((Label) item.FindControl("seleid")).Text).ToString();
                    }
                }
            }
            if (str != "")
            {
                this.sql = "delete from revert where id in (" + str + ")";
                this.cmd = new SqlCommand(this.sql, this.Con);
                this.Con.Open();
                this.cmd.ExecuteNonQuery();
                this.Con.Close();
                pageIndex = this.allrevert.PageSize * this.allrevert.CurrentPageIndex;
                this.allrevertbind();
            }
        }

        private void InitializeComponent()
        {
            this.add_article.Click += new EventHandler(this.add_article_Click);
            this.Cv_id.ServerValidate += new ServerValidateEventHandler(this.Cv_id_ServerValidate);
            this.selectall.Click += new EventHandler(this.selectall_Click);
            this.deleteall.Click += new EventHandler(this.deleteall_Click);
            base.Load += new EventHandler(this.Page_Load);
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void Page_Load(object sender, EventArgs e)
        {
            if (this.ubbid.check_ip(this.ubbid.getip()))
            {
                base.Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                base.Response.End();
            }
            else if (!this.ubbid.checkadmin(base.Session["username"], base.Session["ispass"]))
            {
                base.Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                base.Response.End();
            }
            if (!base.IsPostBack)
            {
                this.allrevertbind();
            }
        }

        /// <summary>
        /// Ticks every row checkbox on the current page only. deleteall reads these boxes on the
        /// next postback.
        /// </summary>
        private void selectall_Click(object sender, EventArgs e)
        {
            foreach (DataGridItem item in this.allrevert.Items)
            {
                CheckBox box = (CheckBox) item.FindControl("selects");
                box.Checked = true;
            }
        }

        public void change_page(object sender, DataGridPageChangedEventArgs e)
        {
            this.allrevert.CurrentPageIndex = e.NewPageIndex;
            pageIndex = this.allrevert.PageSize * this.allrevert.CurrentPageIndex;
            this.allrevertbind();
        }

        /// <summary>
        /// Deletes one reply, passing its DataKeys value as a parameter, then rebinds at the
        /// current offset.
        /// </summary>
        public void re_delete(object sender, DataGridCommandEventArgs e)
        {
            this.sql = "delete from revert where id=@id";
            this.cmd = new SqlCommand(this.sql, this.Con);
            this.cmd.Parameters.Add(new SqlParameter("@id", this.allrevert.DataKeys[e.Item.ItemIndex]));
            this.Con.Open();
            this.cmd.ExecuteNonQuery();
            this.Con.Close();
            pageIndex = this.allrevert.PageSize * this.allrevert.CurrentPageIndex;
            this.allrevertbind();
        }

    }
}
