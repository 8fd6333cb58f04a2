/*
 * Loads one row of the soft table, picked by the integer id in the request, into an edit form and
 * writes the edited form back with a parameterised UPDATE. Page_Load first runs the other helper's
 * IP-lock and admin-session checks. On the first GET it fills the sort list, then reads the row's
 * from_sortid so softtypebind can fill the type list for that sort, and only then reads the whole
 * row and preselects every list. Cv_id_ServerValidate rejects bad or duplicate names, and
 * addsoft_Click saves only when the page is valid. All methods share Con and the cmd, dr and sql
 * fields, opening and closing Con around each query.
 */
using System;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace gardavo.down_admin {
    public class edit_soft : System.Web.UI.Page {
        /// <summary>
        /// Jet OLE DB connection to the database file named by the SqlConn app setting, resolved
        /// one folder above this page. A new, closed connection is built for each page instance, so
        /// every request starts with Con closed.
        /// </summary>
        protected OleDbConnection Con = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + System.Web.HttpContext.Current.Server.MapPath("../" + ConfigurationSettings.AppSettings["SqlConn"]));
        protected System.Web.UI.WebControls.TextBox softname;
        protected System.Web.UI.WebControls.CustomValidator Cv_id;
        protected System.Web.UI.WebControls.DropDownList softtype;
        protected System.Web.UI.WebControls.TextBox softsize;
        protected System.Web.UI.WebControls.CheckBoxList system_set;
        protected System.Web.UI.WebControls.TextBox show_addr;
        protected System.Web.UI.WebControls.TextBox language;
        protected System.Web.UI.WebControls.TextBox frame;
        protected System.Web.UI.WebControls.DropDownList soft_mode;
        protected System.Web.UI.WebControls.TextBox add_time;
        protected System.Web.UI.WebControls.DropDownList soft_garde;
        protected System.Web.UI.WebControls.TextBox password;
        protected System.Web.UI.WebControls.DropDownList test_out;
        protected System.Web.UI.WebControls.TextBox body;
        protected System.Web.UI.WebControls.Button addsoft;
        protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
        protected System.Web.UI.WebControls.RequiredFieldValidator rgtime;
        protected System.Web.UI.WebControls.RequiredFieldValidator softsizes;
        protected System.Web.UI.WebControls.RequiredFieldValidator addtime3;
        protected System.Web.UI.WebControls.RequiredFieldValidator rebody;
        protected System.Web.UI.WebControls.RegularExpressionValidator size1;
        protected System.Web.UI.WebControls.RegularExpressionValidator rgemail;
        protected System.Web.UI.WebControls.RegularExpressionValidator regaddtime;
        protected System.Web.UI.WebControls.ValidationSummary show_error;
        protected System.Data.OleDb.OleDbCommand cmd;
        protected System.Data.OleDb.OleDbDataReader dr;
        protected string sql;
        /// <summary>
        /// Helper whose check_ip, checkadmin and checkid results gate Page_Load, and whose
        /// Unhtmlcode and HTMLEncode calls convert the body text on load and on save.
        /// </summary>
        protected other ubbid = new other();
        /// <summary>
        /// Raw column values of the loaded row, kept until the list controls exist so that each
        /// list can be matched against them.
        /// </summary>
        protected string softtype1;
        protected string system_set1;
        protected string soft_mode1;
        protected string soft_garde1;
        protected string test_out1;
        /// <summary>
        /// from_sortid as text, compared with the Value of each item in soft_sort1.
        /// </summary>
        protected string soft_sorts;
        /// <summary>
        /// Row key, parsed from the id request parameter on every request including postbacks, so
        /// that validation and the update both target the row being edited.
        /// </summary>
        protected int id;
        protected int i;
        protected int type_id;
        protected System.Web.UI.WebControls.DropDownList soft_sort1;

        private void Page_Load(object sender, System.EventArgs e) {
            // The IP lock is checked before the login; Response.End stops the page right after the
            // alert script, so nothing below runs for a locked or logged-out visitor.
            if (ubbid.check_ip(ubbid.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            }
            else if (ubbid.checkadmin(Session["username"], Session["ispass"]) == false) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");

                Response.End();
            }
            // Runs on every request. An id that checkid rejects redirects to the error page, which
            // ends the request, so id is always set when later code runs.
            if (ubbid.checkid(Request.Params["id"]) == true) {
                id = int.Parse(Request.Params["id"]);
            }
            else {
                Response.Redirect("../error.htm");
            }
            // The form is filled only on the first GET; on postback the controls keep the admin's
            // edits from view state.
            if ( !this.IsPostBack) {
                // The sort list is bound first so the selection loop below can find the row's sort
                // among its items.
                sql = "select id,sort from sorts order by id";
                Con.Open();
                cmd = new OleDbCommand(sql, Con);
                dr = cmd.ExecuteReader();
                this.soft_sort1.DataTextField = "sort";
                this.soft_sort1.DataValueField = "id";
                this.soft_sort1.DataSource = dr;
                this.soft_sort1.DataBind();
                Con.Close();
                // Only from_sortid is read first, because the type list depends on the sort and
                // must be bound before the row's type can be matched.
                sql = "select from_sortid from soft where id=" + id;
                Con.Open();
                cmd = new OleDbCommand(sql, Con);
                dr = cmd.ExecuteReader();
                if (dr.Read() == true) {
                    // The sort id is converted to a 16-bit value, so it has to fit in the Int16
                    // range.
                    type_id = Convert.ToInt16(dr[0]);
                    // Con is closed here because softtypebind opens the same connection itself,
                    // and opening an open connection throws.
                    Con.Close();
                    softtypebind(type_id);
                    // Columns are read by position below, so each dr[n] depends on the order of
                    // this list; for example dr[16] is soft_introduce and dr[5] is addtime.
                    sql = "select id,soft_names,from_sortid,from_type,typeid,addtime,downcount,softsize,soft_garde,system_set,show_addr,languages,framer,soft_mode,pwd_word,outcome,soft_introduce from soft where id=" + id;
                    Con.Open();
                    cmd = new OleDbCommand(sql, Con);
                    dr = cmd.ExecuteReader();
                    // The Read result is not checked, since the previous query has just found this
                    // id.
                    dr.Read();
                    this.softname.Text = dr[1].ToString();
                    soft_sorts = dr[2].ToString();
                    softsize.Text = dr[7].ToString();
                    show_addr.Text = dr[10].ToString();
                    language.Text = dr[11].ToString();
                    frame.Text = dr[12].ToString();
                    // Shown in the current culture's short date pattern ("d"); addsoft_Click posts
                    // the same text back as @addtime.
                    add_time.Text = Convert.ToDateTime(dr[5]).ToString("d");
                    password.Text = dr[14].ToString();
                    // Decoded for editing; addsoft_Click applies HTMLEncode again when saving.
                    body.Text = ubbid.Unhtmlcode(dr[16].ToString());
                    softtype1 = dr[3].ToString();
                    system_set1 = dr[9].ToString();
                    soft_mode1 = dr[13].ToString();
                    soft_garde1 = dr[8].ToString();
                    test_out1 = dr[15].ToString();
                    Con.Close();
                    // soft_garde is stored as the grade value followed by "star.gif" (see
                    // addsoft_Click). Stripping that suffix gives the list value, so "3star.gif"
                    // becomes "3".
                    soft_garde1 = soft_garde1.Replace("star.gif", "");
                    // Each dropdown loop clears the current selection before it selects the match,
                    // because a DropDownList holds only one selected item. If nothing matches, the
                    // default item stays selected. The sort list is matched on Value, which is the
                    // id.
                    for (i = 0; i < soft_sort1.Items.Count; i++) {
                        if (soft_sort1.Items[i].Value == soft_sorts) {
                            soft_sort1.SelectedItem.Selected = false;
                            soft_sort1.Items[i].Selected = true;
                        }
                    }
                    // The type list is matched on the stored from_type text, not on typeid.
                    for (i = 0; i < softtype.Items.Count; i++) {
                        if (softtype.Items[i].Text == softtype1) {
                            softtype.SelectedItem.Selected = false;
                            softtype.Items[i].Selected = true;
                        }
                    }
                    // system_set holds the checked names joined by "/". A checkbox is checked when
                    // its text occurs anywhere in that string, so "A/B" checks both "A" and "B".
                    for (i = 0; i < system_set.Items.Count; i++) {
                        if (system_set1.IndexOf(system_set.Items[i].Text) >= 0) {
                            system_set.Items[i].Selected = true;
                        }
                    }
                    for (i = 0; i < soft_mode.Items.Count; i++) {
                        if (soft_mode.Items[i].Text == soft_mode1) {
                            soft_mode.SelectedItem.Selected = false;
                            soft_mode.Items[i].Selected = true;
                        }
                    }
                    // The grade list is matched on Value, after the "star.gif" suffix was removed
                    // above.
                    for (i = 0; i < soft_garde.Items.Count; i++) {
                        if (soft_garde1 == soft_garde.Items[i].Value) {
                            soft_garde.SelectedItem.Selected = false;
                            soft_garde.Items[i].Selected = true;
                        }
                    }
                    for (i = 0; i < test_out.Items.Count; i++) {
                        if (test_out1 == test_out.Items[i].Text) {
                            test_out.SelectedItem.Selected = false;
                            test_out.Items[i].Selected = true;
                        }
                    }
                }
                else {
                    // When no row has this id, the connection is closed and the browser is sent
                    // back, and the form controls stay unfilled.
                    Con.Close();
                    Response.Write("<script>alert(\"对不起您所要编辑的软件不存在\");history.back();</script>");
                }
            }
        }

        /// <summary>
        /// Replaces the items of softtype with the type_sort rows of one sort, ordered by id. It
        /// opens and closes Con itself, so callers must have Con closed.
        /// </summary>
        private void softtypebind(int typeid1) {
            sql = "select id,type_name from type_sort where from_sortid=" + typeid1 + " order by id";
            Con.Open();
            cmd = new OleDbCommand(sql, Con);
            dr = cmd.ExecuteReader();
            this.softtype.DataTextField = "type_name";
            this.softtype.DataValueField = "id";
            this.softtype.DataSource = dr;
            this.softtype.DataBind();
            Con.Close();
        }

        protected override void OnInit(EventArgs e) {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.Cv_id.ServerValidate += new ServerValidateEventHandler(this.Cv_id_ServerValidate);
            this.soft_sort1.SelectedIndexChanged += new System.EventHandler(this.soft_sort1_SelectedIndexChanged);
            this.addsoft.Click += new System.EventHandler(this.addsoft_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }

        /// <summary>
        /// Server-side name check. After trimming, a name that is empty or contains % or ; fails.
        /// Otherwise a parameterised query looks for another row with the same name; the
        /// id&lt;&gt;current id condition lets the row keep its own name.
        /// </summary>
        private void Cv_id_ServerValidate(object source, ServerValidateEventArgs args) {
            string soft_id = null;
            soft_id = softname.Text.Trim();
            if (((soft_id.IndexOf("%") >= 0) || (soft_id.Length < 1)) ||
                (soft_id.IndexOf(";") >= 0)) {
                Cv_id.ErrorMessage = "软件名非法字符";
                args.IsValid = false;
            }
            else {
                this.sql = "select id from soft where soft_names=@soft_names and id<>" + id;
                Con.Open();
                cmd = new OleDbCommand(sql, Con);
                OleDbParameter par = new OleDbParameter("@soft_names", OleDbType.VarChar);
                par.Value = soft_id;
                cmd.Parameters.Add(par);
                dr = cmd.ExecuteReader();
                if (dr.Read() == true) {
                    // Con is closed in both branches so the update in addsoft_Click can open it
                    // again.
                    Con.Close();
                    Cv_id.ErrorMessage = "此软件已存在";
                    args.IsValid = false;
                }
                else {
                    Con.Close();
                    args.IsValid = true;
                }
            }
        }

        /// <summary>
        /// Page.IsValid covers Cv_id and the field validators. Page_Load has already set id on this
        /// postback, so the update targets the edited row.
        /// </summary>
        private void addsoft_Click(object sender, System.EventArgs e) {
            if (!this.Page.IsValid) return;
            // OleDb binds parameters by position, not by name, so the Parameters.Add calls below
            // must follow the order of the placeholders in this statement.
            sql = "update soft set soft_names=@soft_names,from_sortid=@from_sortid,from_type=@from_type,typeid=@typeid,addtime=@addtime,softsize=@softsize,soft_garde=@soft_garde,system_set=@system_set,show_addr=@show_addr,languages=@languages,framer=@framer,soft_mode=@soft_mode,pwd_word=@pwd_word,outcome=@outcome,soft_introduce=@soft_introduce where id=" + id;
            cmd = new OleDbCommand(sql, Con);
            OleDbParameter par = new OleDbParameter("@soft_names", OleDbType.VarChar);
            par.Value = this.softname.Text.Trim();
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@from_sortid", OleDbType.Integer);
            par.Value = int.Parse(this.soft_sort1.SelectedItem.Value);
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@from_type", OleDbType.VarChar);
            // from_type stores the type's text and typeid stores its id; Page_Load matches the
            // type on the text.
            par.Value = this.softtype.SelectedItem.Text;
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@typeid", OleDbType.Integer);
            par.Value = int.Parse(this.softtype.SelectedItem.Value);
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@addtime", OleDbType.Date);
            par.Value = add_time.Text;
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@softsize", OleDbType.VarChar);
            par.Value = softsize.Text;
            cmd.Parameters.Add(par);
            // Appends the suffix that Page_Load strips again, so the list value "3" is stored as
            // "3star.gif".
            string get_garde = (this.soft_garde.SelectedItem.Value).ToString() + "star.gif";
            par = new OleDbParameter("@soft_garde", OleDbType.VarChar);
            par.Value = get_garde;
            cmd.Parameters.Add(par);
            string get_system_set = null;
            // Joins the checked systems with "/", for example "A/B". If nothing is checked, the
            // value stays null and NULL is stored.
            for (i = 0; i < system_set.Items.Count; i++) {
                if (this.system_set.Items[i].Selected == true) {
                    if (get_system_set != null)
                        get_system_set = get_system_set + "/" + this.system_set.Items[i].Text.ToString();
                    else
                        get_system_set = this.system_set.Items[i].Text;
                }
            }
            par = new OleDbParameter("@system_set", OleDbType.VarChar);
            par.Value = (object)get_system_set ?? DBNull.Value;
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@show_addr", OleDbType.VarChar);
            par.Value = this.show_addr.Text.Trim();
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@languages", OleDbType.VarChar);
            par.Value = this.language.Text.Trim();
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@framer", OleDbType.VarChar);
            par.Value = this.frame.Text.Trim();
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@soft_mode", OleDbType.VarChar);
            par.Value = this.soft_mode.SelectedItem.Value;
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@pwd_word", OleDbType.VarChar);
            par.Value = this.password.Text.Trim();
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@outcome", OleDbType.VarChar);
            par.Value = this.test_out.SelectedItem.Value;
            cmd.Parameters.Add(par);
            par = new OleDbParameter("@soft_introduce", OleDbType.VarChar);
            par.Value = ubbid.HTMLEncode(body.Text);
            cmd.Parameters.Add(par);
            // Con is opened only after every parameter is built. A failing update writes an alert,
            // but execution goes on, so Con is still closed and the redirect script below is still
            // registered.
            Con.Open();
            try {
                cmd.ExecuteNonQuery();
            }
            catch {
                Response.Write("<script>alert(\"发生未知错误,请退出\")</script>");
            }
            Con.Close();
            // Opens ../show.aspx for this id in a new window and sends the admin to
            // admin_soft.aspx. The block is registered under the key Setfirstfocus, so it is
            // emitted once with the page.
            string str = "<script language=javascript>window.open('../show.aspx?id=" + id + "','','width=760,height=600,top=0,left=0,maxnimize=1,scrollbars=auto,resizeable=1');window.location.href=\"admin_soft.aspx\";</script>";
            this.Page.RegisterClientScriptBlock("Setfirstfocus", str);

        }

        /// <summary>
        /// When the chosen sort changes, the type list is rebound so that its items belong to the
        /// new sort; any earlier type choice is lost.
        /// </summary>
        private void soft_sort1_SelectedIndexChanged(object sender, System.EventArgs e) {
            int type_id = int.Parse(this.soft_sort1.SelectedItem.Value);
            softtypebind(type_id);
        }




    }
}
