/*
 * Admin page that lists software records, each joined with its sort name, in a paged DataGrid, and
 * lets an administrator filter, edit and delete them. Page_Load ends the response when
 * ubbid.check_ip returns true or ubbid.checkadmin fails for the session values; otherwise, on the
 * first request, it fills sort_list and binds the unfiltered list. allsoftbind and searchsoftbind
 * share the fields sql, startIndex, dt, drw and i, and both fill the grid the same way. Paging,
 * single delete and bulk delete first set startIndex from CurrentPageIndex, then call
 * searchsoftbind if any filter is set and allsoftbind otherwise.
 */
namespace gardavo.down_admin
{
    using lorravio.class_data;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    ///		admin_soft 的摘要说明。
    /// </summary>
    public class admin_soft : Basic_class
    {

        private void Page_Load(object sender, System.EventArgs e)
        {
            ///添加数据验证
            if (ubbid.check_ip(ubbid.getip()))
            {
                // Response.End stops processing here, so the admin check below only runs for
                // requests that pass the IP check.
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            else if (!ubbid.checkadmin(Session["username"], Session["ispass"]))
            {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                Response.End();
            }
            // On postbacks the dropdown and grid keep their own state, so only the first request
            // queries and binds them.
            if (!IsPostBack)
            {
                sql = "select id,sort from sorts where typeid=1 order by id";
                Con.Open();
                cmd = new SqlCommand(sql, Con);
                dr = cmd.ExecuteReader();
                sort_list.DataTextField = "sort";
                sort_list.DataValueField = "id";
                sort_list.DataSource = dr;
                sort_list.DataBind();
                Con.Close();
                // The "0" item is appended after binding and selected; every filter test below
                // treats value "0" as no sort restriction.
                sort_list.Items.Add(new ListItem("不限条件", "0"));
                sort_list.Items[sort_list.Items.Count - 1].Selected = true;
                allsoftbind();

            }
        }

        protected DataRow drw;
        protected DataTable dt = new DataTable();
        protected int startIndex = 0;
        protected other ubbid = new other();
        /// <summary>
        /// Fills one page into "curdata", newest addtime first, and the whole result into "tb1" so
        /// VirtualItemCount is the total row count. For example, with PageSize 10 and startIndex
        /// 20, "curdata" gets rows 21 to 30.
        /// </summary>
        private void allsoftbind()
        {

            ds = new DataSet();
            sql = "select a.id as id,a.soft_names as soft_name,a.addtime as addtime,a.from_type as typename,a.iscmd as cmd1,b.sort as sort from soft a,sorts b where a.from_sortid=b.id  order by a.addtime desc";
            Cmd = new SqlDataAdapter(sql, Con);
            Cmd.Fill(ds, startIndex, allsoft.PageSize, "curdata");
            Cmd.Fill(ds, "tb1");
            allsoft.VirtualItemCount = ds.Tables["tb1"].Rows.Count;
            // If deletes left the start at or past the total, for example 20 rows with startIndex
            // 20, it steps back one page to startIndex 10 and fills "curdata" again.
            if (startIndex > 0 && startIndex >= allsoft.VirtualItemCount) { allsoft.CurrentPageIndex--; startIndex -= allsoft.PageSize; Cmd.Fill(ds, startIndex, allsoft.PageSize, "curdata"); }
            allsoft.DataSource = ds.Tables["curdata"];
            dt = ds.Tables["curdata"];
            // iscmd holds display text derived from the boolean cmd1: true gives "取消" and false
            // gives "推荐". cmd1 is dropped once every row has been converted.
            dt.Columns.Add("iscmd", typeof(string));
            for (i = 0; i < dt.Rows.Count; i++)
            {
                drw = dt.Rows[i];
                if ((Boolean)drw["cmd1"])
                {

                    drw["iscmd"] = "取消";
                }
                else
                {
                    drw["iscmd"] = "推荐";
                }
                // Names longer than 17 characters keep only their first 17; searchsoftbind cuts at
                // 16 instead.
                if (drw["soft_name"].ToString().Length > 17)
                    drw["soft_name"] = drw["soft_name"].ToString().Remove(17, drw["soft_name"].ToString().Length - 17);
            }
            dt.Columns.Remove("cmd1");
            // A page emptied by deletions is stepped back above, with its data refilled. If
            // DataBind still throws, the loop steps back one page and retries until binding
            // succeeds.
            do
            {
                try
                {
                    allsoft.DataBind();
                }
                catch
                {
                    allsoft.CurrentPageIndex -= 1;
                    startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
                    continue;
                }
                break;
            }
            while (true);
            ds.Dispose();
        }
        /// <summary>
        /// Builds the same join as allsoftbind and adds up to three conditions. The keyword is a
        /// LIKE parameter wrapped in % on both sides. The sort_list value and the hidden sortvalue
        /// are inserted as integers via int.Parse, which throws on non-numeric text. A condition is
        /// added only when the keyword is non-empty or the value is not "0".
        /// </summary>
        private void searchsoftbind()
        {
            sql = "select a.id as id,a.soft_names as soft_name,a.addtime as addtime,a.from_type as typename,a.iscmd as cmd1,b.sort as sort from soft a,sorts b where a.from_sortid=b.id";
            if (keyword.Text.Trim() != "")
                sql += " and a.soft_names like @keyword";
            if (sort_list.SelectedItem.Value != "0")
                sql += " and a.from_sortid=" + int.Parse(sort_list.SelectedItem.Value);
            if (sortvalue.Value.ToString() != "0")
                sql += " and a.typeid=" + int.Parse(sortvalue.Value);
            sql += " order by a.addtime desc";
            ds = new DataSet();
            Cmd = new SqlDataAdapter(sql, Con);
            // The parameter is added under the same trimmed-keyword test that added @keyword to
            // the query, so the two always match.
            if (keyword.Text.Trim() != "")
                Cmd.SelectCommand.Parameters.AddWithValue("@keyword", "%" + keyword.Text.Trim() + "%");
            Cmd.Fill(ds, startIndex, allsoft.PageSize, "curdata");
            Cmd.Fill(ds, "tb1");
            allsoft.VirtualItemCount = ds.Tables["tb1"].Rows.Count;
            if (startIndex > 0 && startIndex >= allsoft.VirtualItemCount) { allsoft.CurrentPageIndex--; startIndex -= allsoft.PageSize; Cmd.Fill(ds, startIndex, allsoft.PageSize, "curdata"); }
            allsoft.DataSource = ds.Tables["curdata"];
            dt = ds.Tables["curdata"];
            dt.Columns.Add("iscmd", typeof(string));
            for (i = 0; i < dt.Rows.Count; i++)
            {
                drw = dt.Rows[i];
                if ((Boolean)drw["cmd1"])
                {

                    drw["iscmd"] = "取消";
                }
                else
                {
                    drw["iscmd"] = "推荐";
                }
                if (drw["soft_name"].ToString().Length > 16)
                    drw["soft_name"] = drw["soft_name"].ToString().Remove(16, drw["soft_name"].ToString().Length - 16);
            }
            dt.Columns.Remove("cmd1");
            // Wraps each occurrence of the trimmed keyword in a red font tag. string.Replace
            // matches case-sensitively, and it runs on the already shortened name, so a match cut
            // by the 16-character limit is not highlighted.
            if (keyword.Text.Trim() != "")
            {
                for (i = 0; i < dt.Rows.Count; i++)
                {
                    drw = dt.Rows[i];
                    drw["soft_name"] = drw["soft_name"].ToString().Replace(keyword.Text.Trim(), "<font color='#FF0000'>" + keyword.Text.Trim() + "</font>");
                }
            }
            do
            {
                try
                {
                    allsoft.DataBind();
                }
                catch
                {
                    allsoft.CurrentPageIndex = allsoft.CurrentPageIndex - 1;
                    startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
                    continue;
                }
                break;
            }
            while (true);
            ds.Dispose();
        }
        /// <summary>
        /// Removes the clicked row's soft record, then its down_addr rows, over one open
        /// connection, using the grid's DataKeys entry cast to int.
        /// </summary>
        public void soft_delete(object sender, DataGridCommandEventArgs e)
        {
            sql = "delete from soft where id=" + (int)allsoft.DataKeys[e.Item.ItemIndex];
            cmd = new SqlCommand(sql, Con);
            Con.Open();
            cmd.ExecuteNonQuery();
            sql = "delete from down_addr where from_softid=" + (int)allsoft.DataKeys[e.Item.ItemIndex];
            cmd = new SqlCommand(sql, Con);
            cmd.ExecuteNonQuery();
            Con.Close();
            // startIndex is recomputed from the current page so the rebind reads the same page,
            // or the page before when the delete left it empty.
            startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
            // Rebinding with the search when any filter is set keeps the grid showing the filtered
            // result after the delete.
            if (keyword.Text.Trim() != "" || sort_list.SelectedItem.Value != "0" || sortvalue.Value.ToString() != "0")
                searchsoftbind();
            else
                allsoftbind();

        }
        /// <summary>
        /// Every item the grid creates is passed, together with the grid, to static_class.Set_Page.
        /// </summary>
        private void pageset(object sender, DataGridItemEventArgs e)
        {
            static_class.Set_Page(e, allsoft);
        }
        /// <summary>
        /// Sends the row's key to edit_soft.aspx as the id query value.
        /// </summary>
        public void soft_edit(object sender, DataGridCommandEventArgs e)
        {
            Response.Redirect("edit_soft.aspx?id=" + (int)allsoft.DataKeys[e.Item.ItemIndex]);
        }
        protected override void OnInit(EventArgs e)
        {

            // InitializeComponent runs before base.OnInit so that the Click, ItemCreated and Load
            // handlers are attached before those events can fire.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.soft_list.Click += new System.EventHandler(this.soft_list_Click);
            this.delall.Click += new System.EventHandler(this.delall_Click);
            this.allsoft.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.pageset);
            this.Load += new System.EventHandler(this.Page_Load);

        }

        protected Button soft_list;
        protected TextBox keyword;
        protected DropDownList sort_list;
        protected DropDownList type_list;
        protected DataGrid allsoft;
        protected string sql;
        protected int i;
        protected TextBox Textbox1;
        protected RegularExpressionValidator regaddtime;
        protected ValidationSummary show_error;
        protected Button delall;
        protected HtmlInputHidden sortvalue;
        /// <summary>
        /// Fills type_list with the type_sort rows of the selected sort, then appends and selects a
        /// "0" item the same way sort_list is built.
        /// </summary>
        private void sort_list_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            sql = "select id,type_name from type_sort where from_sortid=" + int.Parse(sort_list.SelectedItem.Value);
            Con.Open();
            cmd = new SqlCommand(sql, Con);
            dr = cmd.ExecuteReader();
            type_list.DataTextField = "type_name";
            type_list.DataValueField = "id";
            type_list.DataSource = dr;
            type_list.DataBind();
            Con.Close();
            type_list.Items.Add(new ListItem("不限条件", "0"));
            type_list.Items[type_list.Items.Count - 1].Selected = true;
        }





        /// <summary>
        /// A new search always starts at the first page. startIndex is 0 on each new page instance,
        /// so the fill begins at the first row.
        /// </summary>
        private void soft_list_Click(object sender, System.EventArgs e)
        {
            allsoft.CurrentPageIndex = 0;
            searchsoftbind();
        }

        /// <summary>
        /// The start row is derived from the requested page: NewPageIndex 3 with PageSize 10 gives
        /// startIndex 30.
        /// </summary>
        public void change_page(object sender, DataGridPageChangedEventArgs e)
        {
            allsoft.CurrentPageIndex = e.NewPageIndex;
            startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
            if (keyword.Text.Trim() != "" || sort_list.SelectedItem.Value != "0" || sortvalue.Value.ToString() != "0")
                searchsoftbind();
            else
                allsoftbind();
        }

        /// <summary>
        /// Collects the "seleid" label of every checked row into a comma-separated list such as
        /// "4,7,9". Each value goes through int.Parse, so the list holds only integers.
        /// </summary>
        private void delall_Click(object sender, System.EventArgs e)
        {
            string str = "";
            CheckBox cb;
            foreach (DataGridItem dgi in allsoft.Items)
            {
                cb = (CheckBox)dgi.FindControl("selects");
                if (cb.Checked)
                {
                    if (str != "")
                        str = str + "," + int.Parse(((Label)dgi.FindControl("seleid")).Text);
                    else
                        str = int.Parse(((Label)dgi.FindControl("seleid")).Text).ToString();
                }
            }
            // When no row is checked the list stays empty, and nothing is deleted or rebound.
            if (str != "")
            {
                sql = "delete from soft where id in (" + str + ")";
                Con.Open();
                cmd = new SqlCommand(sql, Con);
                cmd.ExecuteNonQuery();
                sql = "delete from down_addr where from_softid in (" + str + ")";
                cmd = new SqlCommand(sql, Con);
                cmd.ExecuteNonQuery();
                Con.Close();
                // Recomputed as in soft_delete so the rebind reads the current page, or the one
                // before it if the delete emptied that page.
                startIndex = allsoft.PageSize * allsoft.CurrentPageIndex;
                if (keyword.Text.Trim() != "" || sort_list.SelectedItem.Value != "0" || sortvalue.Value.ToString() != "0")
                    searchsoftbind();
                else
                    allsoftbind();
            }
        }
    }
}
