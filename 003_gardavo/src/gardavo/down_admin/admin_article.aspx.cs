/*
 * Admin page that lists articles with their category names in a paged DataGrid and lets the
 * operator filter, delete and recount them. Page_Load first rejects locked IPs and non-admin
 * sessions, then on first load fills the category drop-down and binds the unfiltered list through
 * articlebind. Search, delete and page-change handlers recompute the row offset in pageIndex and
 * rebind through searchbind when a keyword or category is set, or through articlebind otherwise.
 * Both bind methods share the same shape: fetch one page, count all rows, step back a page when
 * the offset has run past the end, add a display column, then bind.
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

    public class admin_article : Basic_class
    {
        /// <summary>
        /// Row offset of the first row to fetch, equal to PageSize * CurrentPageIndex and not a
        /// page number. It is an instance field, so it starts at 0 on every request and each
        /// handler recomputes it before binding.
        /// </summary>
        protected int pageIndex = 0;
        protected DataTable dt = new DataTable();
        protected int i;
        protected Button add_article;
        protected Button deleteall;
        protected CustomValidator Cv_id;
        protected DataRow drw;
        protected DataGrid allsoft;
        protected DropDownList article_sort;
        protected string js;
        protected TextBox keyword;
        protected ValidationSummary show_error;
        protected string sql;
        protected TextBox Textbox1;
        /// <summary>
        /// Helper used by Page_Load for the locked-IP check and the admin session check.
        /// </summary>
        protected other ubbid = new other();
        /// <summary>
        /// Row count of the page last bound by articlebind. searchbind does not update it.
        /// </summary>
        public int rowcount;

        /// <summary>
        /// Search button handler. When the validators pass, it returns to the first page and runs
        /// the filtered bind. pageIndex is already 0 here because the field is reset on each
        /// request.
        /// </summary>
        private void add_article_Click(object sender, EventArgs e)
        {
            if (base.Page.IsValid)
            {
                this.allsoft.CurrentPageIndex = 0;
                this.searchbind();
            }
        }

        /// <summary>
        /// Binds the unfiltered article list, newest first, one page at a time. The connection is
        /// opened before the adapter fills and closed at the end.
        /// </summary>
        private void articlebind()
        {
            this.ds = new DataSet();
            this.sql = "select a.id as id, a.article_name as article_name,b.sort as sort,a.look_count as look_count,a.addtime as addtime,a.iscmd as iscmd1 from article a,sorts b where a.from_sortid=b.id order by addtime desc";
            this.Con.Open();
            this.Cmd = new SqlDataAdapter(this.sql, this.Con);
            // Fills only PageSize rows, starting at offset pageIndex, into the "pagedata" table.
            this.Cmd.Fill(this.ds, pageIndex, this.allsoft.PageSize, "pagedata");
            // Second fill of every row, used only for its count. That count becomes
            // VirtualItemCount so the grid can show the full number of pages.
            this.Cmd.Fill(this.ds, "tb1");
            this.allsoft.VirtualItemCount = this.ds.Tables["tb1"].Rows.Count;
            // Handles an offset at or past the end, which happens after deleting the last rows of
            // the last page. For example, with PageSize 10, page 2 (offset 20) and 20 rows left,
            // the first fill returned nothing. The code moves to page 1, uses offset 10 and
            // refills rows 10–19.
            if ((pageIndex > 0) && (pageIndex >= this.allsoft.VirtualItemCount)) { this.allsoft.CurrentPageIndex--; pageIndex -= this.allsoft.PageSize; this.Cmd.Fill(this.ds, pageIndex, this.allsoft.PageSize, "pagedata"); }
            this.allsoft.DataSource = this.ds.Tables["pagedata"];
            this.dt = this.ds.Tables["pagedata"];
            // Display column for the recommend toggle. It is filled from the boolean iscmd1 with
            // one of two fixed labels, so the grid shows text instead of true or false.
            this.dt.Columns.Add("iscmd", typeof(string));
            for (this.i = 0; this.i < this.dt.Rows.Count; this.i++)
            {
                this.drw = this.dt.Rows[this.i];
                // The cast assumes iscmd is a non-null bit column. A DBNull value would throw
                // here.
                if ((bool) this.drw["iscmd1"])
                {
                    this.drw["iscmd"] = "取消";
                }
                else
                {
                    this.drw["iscmd"] = "推荐";
                }
                // Shortens long titles for the grid. A 25-character title keeps its first 21
                // characters (Remove(21, 4)) and gets "..." appended.
                if (this.drw["article_name"].ToString().Length > 21)
                {
                    this.drw["article_name"] = this.drw["article_name"].ToString().Remove(21, this.drw["article_name"].ToString().Length - 21) + "...";
                }
            }
            // Drops the raw boolean once it has been turned into the label column.
            this.dt.Columns.Remove("iscmd1");
            // Retries the bind one page earlier each time DataBind throws, for example when
            // CurrentPageIndex is past the pages the grid now has. The offset is realigned to the
            // new page after each step.
            while (true)
            {
                try
                {
                    this.allsoft.DataBind();
                    break;
                }
                catch
                {
                    this.allsoft.CurrentPageIndex--;
                    pageIndex = this.allsoft.PageSize * this.allsoft.CurrentPageIndex;
                    continue;
                }
            }
            this.rowcount = this.ds.Tables["pagedata"].Rows.Count;
            this.ds.Dispose();
            this.Con.Close();
        }

        /// <summary>
        /// Rejects a search keyword that, once trimmed, contains "%" or ".". This keeps the value
        /// clear of those characters before it is wrapped in wildcards for the LIKE parameter.
        /// </summary>
        private void Cv_id_ServerValidate(object source, ServerValidateEventArgs args)
        {
            string str = this.keyword.Text.Trim();
            if ((str.IndexOf("%") >= 0) || (str.IndexOf(".") >= 0))
            {
                args.IsValid = false;
            }
            else
            {
                args.IsValid = true;
            }
        }

        /// <summary>
        /// Deletes every article whose checkbox is ticked on the current page, along with the
        /// replies attached to it. The grid is then rebound in the same list mode it was in.
        /// </summary>
        private void deleteall_Click(object sender, EventArgs e)
        {
            string str = "";
            foreach (DataGridItem item in this.allsoft.Items)
            {
                CheckBox box = (CheckBox) item.FindControl("selects");
                if (box.Checked)
                {
                    if (str != "")
                    {
                        // Each id label is parsed as an int before joining, so only numbers enter
                        // the comma list. A non-numeric label throws FormatException before any
                        // delete runs.
                        str = str + "," + int.Parse(((Label) item.FindControl("seleid")).Text);
                    }
                    else
                    {
                        str = int.Parse(((Label) item.FindControl("seleid")).Text).ToString();
                    }
                }
            }
            // Nothing is deleted or rebound when no box is ticked.
            if (str != "")
            {
                this.sql = "delete from article where id in (" + str + ")";
                this.Con.Open();
                this.cmd = new SqlCommand(this.sql, this.Con);
                this.cmd.ExecuteNonQuery();
                // Replies point to an article through fromid, so they are removed with the same id
                // list, on the same open connection.
                this.sql = "delete from revert where fromid in (" + str + ")";
                this.cmd = new SqlCommand(this.sql, this.Con);
                this.cmd.ExecuteNonQuery();
                this.Con.Close();
                pageIndex = this.allsoft.PageSize * this.allsoft.CurrentPageIndex;
                // The list mode is chosen from the form state: a non-empty keyword or a category
                // other than "0" means the filtered search, otherwise the full list.
                if ((this.keyword.Text.Trim() != "") || (this.article_sort.SelectedItem.Value != "0"))
                {
                    this.searchbind();
                }
                else
                {
                    this.articlebind();
                }
            }
        }

        private void InitializeComponent()
        {
            this.add_article.Click += new EventHandler(this.add_article_Click);
            this.Cv_id.ServerValidate += new ServerValidateEventHandler(this.Cv_id_ServerValidate);
            this.deleteall.Click += new EventHandler(this.deleteall_Click);
            base.Load += new EventHandler(this.Page_Load);
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Access guard, then first-load setup. On postbacks the grid is rebuilt only by the event
        /// handler that fired.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            if (this.ubbid.check_ip(this.ubbid.getip()))
            {
                base.Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                // Response.End stops the request here, so nothing below runs for a locked IP or a
                // missing login.
                base.Response.End();
            }
            else if (!this.ubbid.checkadmin(base.Session["username"], base.Session["ispass"]))
            {
                base.Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                base.Response.End();
            }
            if (!base.IsPostBack)
            {
                // Only categories with typeid 2 feed the filter drop-down.
                this.sql = "select id,sort from sorts where typeid=2 order by id";
                this.Con.Open();
                this.cmd = new SqlCommand(this.sql, this.Con);
                this.dr = this.cmd.ExecuteReader();
                this.article_sort.DataSource = this.dr;
                this.article_sort.DataTextField = "sort";
                this.article_sort.DataValueField = "id";
                this.article_sort.DataBind();
                this.Con.Close();
                // Appends and selects the value "0". The handlers treat that value as "no category
                // filter".
                this.article_sort.Items.Add(new ListItem("不限条件", "0"));
                this.article_sort.Items[this.article_sort.Items.Count - 1].Selected = true;
                this.articlebind();
            }
        }

        private void pageset(object sender, DataGridItemEventArgs e)
        {
            static_class.Set_Page(e, this.allsoft);
        }

        /// <summary>
        /// Same paging and display steps as articlebind, but it adds the keyword and category
        /// conditions and has no ORDER BY. The boolean column here is named cmd1.
        /// </summary>
        private void searchbind()
        {
            this.ds = new DataSet();
            this.sql = "select a.id as id, a.article_name as article_name,b.sort as sort,a.look_count as look_count,a.addtime as addtime,a.iscmd as cmd1 from article a,sorts b where a.from_sortid=b.id";
            if (this.keyword.Text.Trim() != "")
            {
                // The keyword goes in as a parameter wrapped in "%" on both sides, so it matches
                // anywhere in the title.
                this.sql = this.sql + " and a.article_name like @keyword";
            }
            if (this.article_sort.SelectedItem.Value != "0")
            {
                // The category id is parsed as an int before it is appended to the SQL text.
                this.sql = this.sql + " and a.from_sortid=" + int.Parse(this.article_sort.SelectedItem.Value);
            }
            this.Con.Open();
            this.Cmd = new SqlDataAdapter(this.sql, this.Con);
            if (this.keyword.Text.Trim() != "")
            {
                this.Cmd.SelectCommand.Parameters.Add(new SqlParameter("@keyword", "%" + this.keyword.Text.Trim() + "%"));
            }
            this.Cmd.Fill(this.ds, pageIndex, this.allsoft.PageSize, "pagedata");
            this.Cmd.Fill(this.ds, "tb1");
            this.allsoft.VirtualItemCount = this.ds.Tables["tb1"].Rows.Count;
            if ((pageIndex > 0) && (pageIndex >= this.allsoft.VirtualItemCount)) { this.allsoft.CurrentPageIndex--; pageIndex -= this.allsoft.PageSize; this.Cmd.Fill(this.ds, pageIndex, this.allsoft.PageSize, "pagedata"); }
            this.allsoft.DataSource = this.ds.Tables["pagedata"];
            this.dt = this.ds.Tables["pagedata"];
            this.dt.Columns.Add("iscmd", typeof(string));
            for (this.i = 0; this.i < this.dt.Rows.Count; this.i++)
            {
                this.drw = this.dt.Rows[this.i];
                if ((bool) this.drw["cmd1"])
                {
                    this.drw["iscmd"] = "取消";
                }
                else
                {
                    this.drw["iscmd"] = "推荐";
                }
                if (this.drw["article_name"].ToString().Length > 21)
                {
                    this.drw["article_name"] = this.drw["article_name"].ToString().Remove(21, this.drw["article_name"].ToString().Length - 21) + "...";
                }
                if (this.keyword.Text.Trim() != "")
                {
                    // Wraps each occurrence of the keyword in a red font tag. This runs after
                    // truncation, so a match cut off by the 21-character limit is not highlighted,
                    // and the match is case-sensitive.
                    this.drw["article_name"] = this.drw["article_name"].ToString().Replace(this.keyword.Text.Trim(), "<font color='#FF0000'>" + this.keyword.Text.Trim() + "</font>");
                }
            }
            this.dt.Columns.Remove("cmd1");
            while (true)
            {
                try
                {
                    this.allsoft.DataBind();
                    break;
                }
                catch
                {
                    this.allsoft.CurrentPageIndex--;
                    pageIndex = this.allsoft.PageSize * this.allsoft.CurrentPageIndex;
                    continue;
                }
            }
            this.ds.Dispose();
            this.Con.Close();
        }

        public void soft_delete(object sender, DataGridCommandEventArgs e)
        {
            this.cmd = new SqlCommand("delete_msg", this.Con);
            this.cmd.CommandType = CommandType.StoredProcedure;
            this.cmd.Parameters.Add(new SqlParameter("@delid", SqlDbType.Int));
            this.cmd.Parameters["@delid"].Value = (int) this.allsoft.DataKeys[e.Item.ItemIndex];
            this.Con.Open();
            this.cmd.ExecuteNonQuery();
            this.Con.Close();
            pageIndex = this.allsoft.PageSize * this.allsoft.CurrentPageIndex;
            if ((this.keyword.Text.Trim() != "") || (this.article_sort.SelectedItem.Value != "0"))
            {
                this.searchbind();
            }
            else
            {
                this.articlebind();
            }
        }

        /// <summary>
        /// Grid page-change handler. It stores the new page, converts it to a row offset (page 3
        /// with PageSize 10 gives 30) and rebinds in the current mode.
        /// </summary>
        public void change_page(object sender, DataGridPageChangedEventArgs e)
        {
            this.allsoft.CurrentPageIndex = e.NewPageIndex;
            pageIndex = this.allsoft.PageSize * this.allsoft.CurrentPageIndex;
            if ((this.keyword.Text.Trim() != "") || (this.article_sort.SelectedItem.Value != "0"))
            {
                this.searchbind();
            }
            else
            {
                this.articlebind();
            }
        }

    }
}
