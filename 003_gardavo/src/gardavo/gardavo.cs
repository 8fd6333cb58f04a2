/*
 * Admin pages that maintain articles, software records and their download addresses. Each page
 * derives from Basic_class to share one SQL Server connection and its command fields. Every
 * request is first gated by an IP check and an admin session check through an other instance named
 * ubbid; only then does the page read or write the article, soft, down_addr, sorts and type_sort
 * tables. add_soft inserts a record and then sends the browser to add_downaddr with the new id,
 * where the address rows for that id are listed, added, edited and deleted. Every database step
 * opens Con, runs one command and closes it again, so the shared connection must be closed before
 * the next step opens it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace gardavo {
    // 主文件引用，主文件属性设置
    public class Basic_class: System.Web.UI.Page {
        /// <summary>
        /// Built once per page instance from the SqlConn application setting. Every handler below
        /// opens it only around a single command and closes it afterwards, because
        /// SqlConnection.Open throws if the connection is already open.
        /// </summary>
        protected System.Data.SqlClient.SqlConnection Con = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConn"]);
        /// <summary>
        /// Scratch objects reused by whichever handler runs. Each use overwrites them, so nothing
        /// in them carries from one step to the next.
        /// </summary>
        protected SqlCommand mycmd;
        protected SqlCommand cmd;
        protected SqlDataReader dr;
        protected SqlDataAdapter Adp,Cmd;
        protected DataSet ds;
    }
}

namespace gardavo.down_admin {

    /// <summary>
    /// Form for adding an article. Page_Load fills the sort list, the two server validators check
    /// the title and body on postback, and add_arti_Click inserts only when every validator passed.
    /// </summary>
    public class add_article: gardavo.Basic_class {
        protected other ubbid=new other();
        protected System.Web.UI.WebControls.TextBox article_name;
        protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
        protected System.Web.UI.WebControls.ValidationSummary show_error;
        protected System.Web.UI.WebControls.DropDownList article_sort;
        protected System.Web.UI.WebControls.DropDownList article_garde;
        protected System.Web.UI.WebControls.Button add_arti;
        protected System.Web.UI.WebControls.CustomValidator Cv_id;
        protected System.Web.UI.WebControls.TextBox Textbox1;
        protected string sql;
        protected int id;
        protected System.Web.UI.WebControls.RequiredFieldValidator checkbody;
        protected FreeTextBoxControls.FreeTextBox Body1;
        protected System.Web.UI.WebControls.CustomValidator Customvalidator1;
        private void Page_Load(object sender,System.EventArgs e) {
            // The IP check runs first, and the admin check runs only when the IP check passes.
            // Either failure writes a redirecting alert script and ends the response, so nothing
            // below runs for that request.
            if(ubbid.check_ip(ubbid.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            } else
            if(!ubbid.checkadmin(Session["username"] ,Session["ispass"] )) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                Response.End();
            }
            // Binding only on the first request lets the drop-down keep the user's selection
            // through view state on postback. Rebinding here would reset it before add_arti_Click
            // reads SelectedItem.
            if(!IsPostBack) {
                // 在此处放置初始化页的用户代码
                sql="select id,sort from sorts where typeid=2 order by id";
                cmd=new SqlCommand(sql,this.Con);
                Con.Open();
                dr=cmd.ExecuteReader();
                article_sort.DataTextField="sort";
                article_sort.DataValueField="id";
                // The reader is consumed by DataBind, which must happen before Con.Close, since
                // closing the connection also ends the reader.
                article_sort.DataSource=dr;
                article_sort.DataBind();
                Con.Close();
            }
        }

        /// <summary>
        ///		设计器支持所需的方法 - 不要使用代码编辑器修改
        ///		此方法的内容。
        /// </summary>
        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // Handlers are attached before base.OnInit runs, so Load and the control events are
            // registered before the page raises them.
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.Cv_id.ServerValidate+=new System.Web.UI.WebControls.ServerValidateEventHandler(this.Cv_id_ServerValidate);
            this.add_arti.Click+=new System.EventHandler(this.add_arti_Click);
            this.Customvalidator1.ServerValidate+=new System.Web.UI.WebControls.ServerValidateEventHandler(this.Customvalidator1_ServerValidate);
            this.Load+=new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Server check on the title. It fails with a duplicate message if any article already has
        /// the same trimmed name; otherwise it fails when the title contains a percent sign or a
        /// comma. A title such as "50% off" is rejected, while "Part one" passes.
        /// </summary>
        private void Cv_id_ServerValidate(object source,System.Web.UI.WebControls.ServerValidateEventArgs args) {
            sql="select id from article where article_name=@article_name";
            cmd=new SqlCommand(sql,Con);
            cmd.Parameters.Add(new SqlParameter("@article_name",System.Data.SqlDbType.VarChar));
            cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
            Con.Open();
            dr=cmd.ExecuteReader();
            // One matching row is enough to reject. Con is closed on both branches because the
            // reader is not needed past this test.
            if(dr.Read()) {
                Con.Close();
                Cv_id.ErrorMessage="此文章名已存在";
                args.IsValid=false;
            } else {
                Con.Close();
                string str=article_name.Text.Trim();
                if(str.IndexOf("%")>=0||str.IndexOf(",")>=0) {
                    Cv_id.ErrorMessage="标题中含有非法字符";
                    args.IsValid=false;
                } else {
                    args.IsValid=true;
                }
            }
        }

        /// <summary>
        /// Runs after validation. Page.IsValid is false when the title or body validators failed,
        /// and then nothing is written.
        /// </summary>
        private void add_arti_Click(object sender,System.EventArgs e) {
            if(Page.IsValid==true) {
                sql="insert into article(article_name,article_body,from_sortid,addtime,difficulty) values(@article_name,@article_body,@from_sortid,@addtime,@difficulty)";
                cmd=new SqlCommand(sql,Con);
                cmd.Parameters.Add(new SqlParameter("@article_name",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@article_name"].Value=article_name.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@article_body",System.Data.SqlDbType.VarChar));
                // Stores whatever ubbid.HTMLEncode returns for the editor's text, not the raw
                // text.
                cmd.Parameters["@article_body"].Value=ubbid.HTMLEncode(Body1.Text);
                cmd.Parameters.Add(new SqlParameter("@from_sortid",System.Data.SqlDbType.Int));
                // Parses the sort id bound from the sorts table at load; an empty list would leave
                // SelectedItem null and throw here.
                cmd.Parameters["@from_sortid"].Value=Int32.Parse(article_sort.SelectedItem.Value);
                cmd.Parameters.Add(new SqlParameter("@addtime",System.Data.SqlDbType.DateTime));
                cmd.Parameters["@addtime"].Value=DateTime.Now;
                cmd.Parameters.Add(new SqlParameter("@difficulty",System.Data.SqlDbType.VarChar));
                // Stores an image name built from the chosen grade value, so a value of 3 becomes
                // 3star.gif.
                cmd.Parameters["@difficulty"].Value=article_garde.SelectedItem.Value+"star.gif";
                Con.Open();
                try {
                    cmd.ExecuteNonQuery();
                } catch {
                    // Any insert failure is reported, and the method returns early after closing
                    // Con, so the success prompt below is never registered for a failed insert.
                    Response.Write("<script>alert(\"添加失败\")</script>");
                    Con.Close();
                    return;
                }
                Con.Close();
                // On success the browser asks whether to add another article. Confirming reloads
                // this page empty; declining goes to admin_article.aspx.
                string script="<script language=javascript> if(confirm(\"添加成功,是否继续添加文章\")){window.location.href='add_article.aspx';} else {window.location.href='admin_article.aspx';}";
                script+="</script>";
                Page.RegisterStartupScript("Setfirstfocus",script);
            }
        }

        /// <summary>
        /// Rejects a body containing either server-tag delimiter, &lt;% or %&gt;, anywhere in the
        /// trimmed text. Any other content, including an empty body, passes this check.
        /// </summary>
        private void Customvalidator1_ServerValidate(object source,System.Web.UI.WebControls.ServerValidateEventArgs args) {
            string txta=Body1.Text.Trim();
            if(txta.IndexOf("<%")>=0||txta.IndexOf("%>")>=0) {
                args.IsValid=false;
            } else {
                args.IsValid=true;
            }
        }
    }
}


namespace gardavo.down_admin {

    /// <summary>
    /// Manages the download addresses of one software record, whose id comes from the query string.
    /// The DataGrid handlers addr_edit, addr_update, addr_cancel, addr_delete and pageset are
    /// public and are not wired in InitializeComponent.
    /// </summary>
    public class add_downaddr: gardavo.Basic_class {
        protected other ubbid=new other();
        protected System.Web.UI.WebControls.Button add_address;
        protected System.Web.UI.WebControls.TextBox text1;
        protected System.Web.UI.WebControls.TextBox web_address;
        protected System.Web.UI.WebControls.DataGrid addrlist;
        protected string sql;
        protected int id;
        protected System.Web.UI.WebControls.DropDownList down_head;
        protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
        protected System.Web.UI.WebControls.RequiredFieldValidator rgaddr;
        protected System.Web.UI.WebControls.ValidationSummary show_error;
        private void Page_Load(object sender,System.EventArgs e) {
            // 在此处放置用于初始化页面的用户代码
            if(ubbid.checkid(Request.Params["id"])) {
                id=int.Parse(Request.Params["id"]);
            } else {
                Response.Redirect("../error.htm");
            }
            if(ubbid.check_ip(ubbid.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            } else
            if(!ubbid.checkadmin(Session["username"] ,Session["ispass"] )) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                Response.End();
            }
            // The grid is filled only on the first request; each handler below rebinds it after
            // changing data or edit state.
            if(!IsPostBack) {
                addrlistbind();
            }
        }

        /// <summary>
        /// Loads every address of the current software, newest id first, into a fresh DataSet table
        /// and binds its default view to addrlist. The id field must already hold the value parsed
        /// in Page_Load.
        /// </summary>
        private void addrlistbind() {
            ds=new DataSet();
            // id is an int parsed in Page_Load, so only a number is ever placed in this statement
            // text.
            sql="select id,down_text,dwon_addr from down_addr where from_softid="+id+" order by id desc";
            Cmd=new SqlDataAdapter(sql,Con);
            Cmd.Fill(ds,"tb1");
            addrlist.DataSource=ds.Tables["tb1"].DefaultView;
            addrlist.DataBind();
            ds.Dispose();
        }

        /// <summary>
        ///		设计器支持所需的方法 - 不要使用代码编辑器修改
        ///		此方法的内容。
        /// </summary>
        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.add_address.Click+=new System.EventHandler(this.add_address_Click);
            this.Load+=new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Puts the clicked row into edit mode. It also disables the add form's two required-field
        /// validators and its button, so the empty add fields cannot fail validation while the row
        /// is being changed.
        /// </summary>
        public void addr_edit(object sender,DataGridCommandEventArgs e) {
            addrlist.EditItemIndex=e.Item.ItemIndex;
            addrlistbind();
            checkname.Enabled=false;
            rgaddr.Enabled=false;
            add_address.Enabled=false;
        }

        public void addr_update(object sender,DataGridCommandEventArgs e) {
            // These locals shadow the text1 and web_address fields. They are the second control in
            // the first and second cells of the edited row, and the cast throws if that layout
            // changes.
            TextBox text1=(TextBox)e.Item.Cells[0].Controls[1];
            TextBox web_address=(TextBox)e.Item.Cells[1].Controls[1];
            // An empty label or address keeps the row in edit mode and leaves the add form
            // disabled, matching the state addr_edit set up.
            if(text1.Text.Trim().Length<1||web_address.Text.Trim().Length<1) {
                Response.Write("<script>alert(\"请填写完整再做修改\")</script>");
                checkname.Enabled=false;
                rgaddr.Enabled=false;
                add_address.Enabled=false;
            } else {
                // The row key comes from DataKeys at the edited item's index and is cast to int,
                // so only a number enters the statement text.
                sql="update down_addr set down_text=@down_text,dwon_addr=@dwon_addr where id="+(int)addrlist.DataKeys[e.Item.ItemIndex];
                Con.Open();
                cmd=new SqlCommand(sql,Con);
                cmd.Parameters.Add(new SqlParameter("@down_text",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@down_text"].Value=text1.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@dwon_addr",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@dwon_addr"].Value=web_address.Text.Trim();
                cmd.ExecuteNonQuery();
                Con.Close();
                // -1 leaves edit mode; rebinding then redraws the row as read-only, and the add
                // form is switched back on.
                addrlist.EditItemIndex=-1;
                addrlistbind();
                checkname.Enabled=true;
                rgaddr.Enabled=true;
                add_address.Enabled=true;
            }
        }
        /// <summary>
        /// Leaves edit mode without writing anything and redraws the grid from the table.
        /// </summary>
        public void addr_cancel(object sender,DataGridCommandEventArgs e) {
            addrlist.EditItemIndex=(-1);
            addrlistbind();
        }
        /// <summary>
        /// Deletes the clicked row by its grid key, then rebinds so the removed row disappears.
        /// This handler asks for no confirmation.
        /// </summary>
        public void addr_delete(object sender,DataGridCommandEventArgs e) {
            sql="delete from down_addr where id="+(int)addrlist.DataKeys[e.Item.ItemIndex];
            Response.Write(addrlist.DataKeys[e.Item.ItemIndex]);
            Con.Open();
            cmd=new SqlCommand(sql,Con);
            cmd.ExecuteNonQuery();
            Con.Close();
            addrlistbind();
        }
        /// <summary>
        /// Adds a new address for the current software only when the page validators passed.
        /// </summary>
        private void add_address_Click(object sender,System.EventArgs e) {
            if(Page.IsValid==true) {
                // The stored address is the selected prefix's display text followed by the trimmed
                // input, so a prefix item "P" and input "x/y" give "Px/y".
                string addr=down_head.SelectedItem.Text+web_address.Text.Trim();
                sql="insert into down_addr(down_text,dwon_addr,from_softid) values(@down_text,@dwon_addr,"+id+")";
                cmd=new SqlCommand(sql,Con);
                cmd.Parameters.Add(new SqlParameter("@down_text",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@down_text"].Value=text1.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@dwon_addr",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@dwon_addr"].Value=addr;
                Con.Open();
                try {
                    cmd.ExecuteNonQuery();
                } catch {
                    // A failed insert only shows an alert; the fields are still cleared and the
                    // grid rebound below.
                    Response.Write("<script>alert(\"添加失败\")</script>");
                }
                Con.Close();
                text1.Text="";
                web_address.Text="";
                addrlistbind();
            }
        }
        /// <summary>
        /// Runs for each grid item, but only the row in edit mode gets two extra required-field
        /// validators, one per cell. Their ControlToValidate ids must match the TextBox ids inside
        /// that row.
        /// </summary>
        public void pageset(object sender,DataGridItemEventArgs e) {
            if(e.Item.ItemType==ListItemType.EditItem) {
                RequiredFieldValidator addr1=new RequiredFieldValidator();
                addr1.ControlToValidate="Textbox2";
                // Display None keeps the message out of the cell, so it can appear only in a
                // validation summary.
                addr1.Display=ValidatorDisplay.None;
                addr1.ErrorMessage="下载标记不能为空";
                e.Item.Cells[0].Controls.Add(addr1);
                RequiredFieldValidator addr2=new RequiredFieldValidator();
                addr2.ControlToValidate="Textbox1";
                addr2.Display=ValidatorDisplay.None;
                addr2.ErrorMessage="下载地址不能为空";
                e.Item.Cells[1].Controls.Add(addr2);
            }
        }
    }
}

namespace gardavo.down_admin {

    /// <summary>
    /// Form for adding a software record. Page_Load prefills today's date and the sort list.
    /// addsoft_Click checks for a duplicate name, inserts the record, updates a count and handles
    /// an optional upload.
    /// </summary>
    public class add_soft: gardavo.Basic_class {
        protected other ubbid=new other();
        protected System.Web.UI.WebControls.Button addsoft;
        protected System.Web.UI.WebControls.CheckBoxList system_set;
        protected System.Web.UI.WebControls.TextBox softname;
        protected System.Web.UI.WebControls.TextBox softsize;
        protected System.Web.UI.WebControls.TextBox show_addr;
        protected System.Web.UI.WebControls.TextBox frame;
        protected System.Web.UI.WebControls.TextBox password;
        protected System.Web.UI.WebControls.TextBox add_time;
        protected System.Web.UI.WebControls.DropDownList soft_garde;
        protected System.Web.UI.WebControls.DropDownList test_out;
        protected System.Web.UI.WebControls.DropDownList soft_mode;
        protected System.Web.UI.WebControls.TextBox language;
        protected System.Web.UI.WebControls.RequiredFieldValidator checkname;
        protected System.Web.UI.WebControls.ValidationSummary show_error;
        protected System.Web.UI.WebControls.RequiredFieldValidator softsizes;
        protected System.Web.UI.WebControls.RequiredFieldValidator addtime3;
        protected System.Web.UI.WebControls.RequiredFieldValidator rebody;
        protected string sql;
        protected string scriptstring;
        protected int id;
        protected int thisid;
        protected System.Web.UI.WebControls.RegularExpressionValidator size1;
        protected System.Web.UI.WebControls.RegularExpressionValidator rgemail;
        protected System.Web.UI.WebControls.RegularExpressionValidator regaddtime;
        protected System.Web.UI.WebControls.RequiredFieldValidator rgtime;
        protected System.Web.UI.HtmlControls.HtmlInputFile upload;
        protected System.Web.UI.WebControls.DropDownList soft_sort;
        protected System.Web.UI.WebControls.DropDownList softtype;
        protected System.Web.UI.HtmlControls.HtmlInputHidden sorttext;
        protected System.Web.UI.HtmlControls.HtmlInputHidden sortvalue;
        protected FreeTextBoxControls.FreeTextBox Body1;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator10;
        private void Page_Load(object sender,System.EventArgs e) {
            // 在此处放置用于初始化页面的用户代码
            if(ubbid.check_ip(ubbid.getip())) {
                Response.Write("<script>alert(\"对不起,你的IP已被锁定\");window.location.href='../error.htm';</script>");
                Response.End();
            } else
            if(!ubbid.checkadmin(Session["username"] ,Session["ispass"] )) {
                Response.Write("<script>alert(\"请先登陆\");window.location.href='default.aspx';</script>");
                Response.End();
            }
            if(!IsPostBack) {
                // Short date in the server's current culture. The same text is later handed to a
                // DateTime parameter, so an edited value that cannot convert makes the insert fail
                // and land in its catch.
                add_time.Text=DateTime.Now.ToString("d");
                sort_bind();
            }
        }

        private void sort_bind() {
            // Only sorts of type 1 whose state is above zero are offered.
            sql="select id,sort from sorts where typeid=1 and state>0";
            Con.Open();
            cmd=new SqlCommand(sql,Con);
            dr=cmd.ExecuteReader();
            soft_sort.DataTextField="sort";
            soft_sort.DataValueField="id";
            soft_sort.DataSource=dr;
            soft_sort.DataBind();
            Con.Close();
        }

        private void typebind() {
            sql="select id,type_name from type_sort where from_sortid="+id+" order by id";
            Con.Open();
            cmd=new SqlCommand(sql,Con);
            dr=cmd.ExecuteReader();
            softtype.DataTextField="type_name";
            softtype.DataValueField="id";
            softtype.DataSource=dr;
            softtype.DataBind();
            Con.Close();
        }

        /// <summary>
        ///		设计器支持所需的方法 - 不要使用代码编辑器修改
        ///		此方法的内容。
        /// </summary>
        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.addsoft.Click+=new System.EventHandler(this.addsoft_Click);
            this.Load+=new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Steps run in order: duplicate-name lookup, insert returning the new id, count update,
        /// optional file save with a local link, then a prompt to add more addresses. Each step
        /// opens and closes Con on its own.
        /// </summary>
        private void addsoft_Click(object sender,System.EventArgs e) {
            if(!Page.IsValid) return;
            bool ok=true;
            sql="select id from soft where soft_names=@softname";
            cmd=new SqlCommand(sql,Con);
            cmd.Parameters.Add("@softname",System.Data.SqlDbType.NVarChar);
            cmd.Parameters["@softname"].Value=softname.Text.Trim();
            Con.Open();
            dr=cmd.ExecuteReader();
            // Any row with the same trimmed name blocks the insert, and a rename alert is shown at
            // the end.
            if(dr.HasRows) ok=false;
            Con.Close();
            if(ok) {
                // The batch ends with SELECT @@identity, so ExecuteScalar returns the identity
                // value of the inserted row and Convert.ToInt32 turns it into thisid.
                sql="insert into soft(soft_names,from_sortid,from_type,typeid,addtime,softsize,soft_garde,system_set,show_addr,languages,framer,soft_mode,pwd_word,outcome,soft_introduce) values(@soft_names,@from_sortid,@from_type,@typeid,@addtime,@softsize,@soft_garde,@system_set,@show_addr,@languages,@framer,@soft_mode,@pwd_word,@outcome,@soft_introduce); select @@identity as 'identity';";
                cmd=new SqlCommand(sql,Con);
                cmd.Parameters.Add(new SqlParameter("@soft_names",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@soft_names"].Value=softname.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@from_sortid",System.Data.SqlDbType.Int));
                cmd.Parameters["@from_sortid"].Value=Convert.ToInt32(soft_sort.SelectedItem.Value);
                cmd.Parameters.Add(new SqlParameter("@from_type",System.Data.SqlDbType.VarChar));
                // sorttext and sortvalue are hidden inputs filled on the client. An empty or
                // non-numeric sortvalue makes int.Parse throw before the insert runs.
                cmd.Parameters["@from_type"].Value=sorttext.Value.ToString();
                cmd.Parameters.Add(new SqlParameter("@typeid",System.Data.SqlDbType.Int));
                cmd.Parameters["@typeid"].Value=int.Parse(sortvalue.Value);
                cmd.Parameters.Add(new SqlParameter("@addtime",System.Data.SqlDbType.DateTime));
                cmd.Parameters["@addtime"].Value=add_time.Text;
                cmd.Parameters.Add(new SqlParameter("@softsize",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@softsize"].Value=softsize.Text;
                string garde=soft_garde.SelectedItem.Value.ToString()+"star.gif";
                cmd.Parameters.Add(new SqlParameter("@soft_garde",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@soft_garde"].Value=garde;
                string temp=null;
                int sys;
                // Joins the text of every checked system item with a slash, in list order.
                // Checking the first and third of A, B and C gives "A/C".
                for(sys=0;sys<system_set.Items.Count;sys++) {
                    if(system_set.Items[sys].Selected) {
                        if(temp!=null) {
                            temp=temp+"/"+system_set.Items[sys].Text.ToString();
                        } else {
                            temp=system_set.Items[sys].Text;
                        }
                    }
                }
                cmd.Parameters.Add(new SqlParameter("@system_set",System.Data.SqlDbType.VarChar));
                // With nothing checked, temp stays null and the column gets DBNull rather than an
                // empty string.
                cmd.Parameters["@system_set"].Value=(object)temp??DBNull.Value;
                cmd.Parameters.Add(new SqlParameter("@show_addr",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@show_addr"].Value="http://"+show_addr.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@languages",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@languages"].Value=language.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@framer",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@framer"].Value=frame.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@soft_mode",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@soft_mode"].Value=soft_mode.SelectedItem.Value;
                cmd.Parameters.Add(new SqlParameter("@pwd_word",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@pwd_word"].Value=password.Text.Trim();
                cmd.Parameters.Add(new SqlParameter("@outcome",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@outcome"].Value=test_out.SelectedItem.Value;
                cmd.Parameters.Add(new SqlParameter("@soft_introduce",System.Data.SqlDbType.VarChar));
                cmd.Parameters["@soft_introduce"].Value=Body1.Text;
                Con.Open();
                try {
                    thisid=Convert.ToInt32(cmd.ExecuteScalar());
                } catch(Exception exp) {
                    // Any insert failure shows an alert, writes the exception text into the page
                    // and sets thisid to -1, which skips every later step.
                    Response.Write("<script>alert(\"出现错误，软件未能正常添加\")</script>");
                    Response.Write(exp);
                    thisid=-1;
                }
                Con.Close();
                if(thisid>-1) {
                    // Adds one to soft_count of the type chosen through sortvalue; it runs only
                    // after a successful insert.
                    sql="update type_sort set soft_count=soft_count+1 where id="+int.Parse(sortvalue.Value);
                    cmd=new SqlCommand(sql,Con);
                    cmd.Connection.Open();
                    cmd.ExecuteNonQuery();
                    cmd.Connection.Close();
                    // The upload is optional. With no file posted, ContentLength is zero and only
                    // the final prompt is registered.
                    if(upload.PostedFile.ContentLength>0) {
                        // GetFileName keeps only the last segment of the client's file name, and
                        // the file is saved under ../down mapped on the server.
                        string file=System.IO.Path.GetFileName(upload.Value);
                        string filepath=Server.MapPath("../down")+"\\"+file;
                        // Existing files are never overwritten; a name clash shows an alert and no
                        // local link is stored.
                        if(System.IO.File.Exists(filepath)==false) {
                            upload.PostedFile.SaveAs(filepath);
                            // The stored link is relative: down/ followed by the file name,
                            // recorded against the new thisid.
                            file="down/"+file;
                            sql="insert into down_addr(down_text,dwon_addr,from_softid) values('本地下载',@dwon_addr,"+thisid+")";
                            cmd=new SqlCommand(sql,Con);
                            cmd.Parameters.Add(new SqlParameter("@dwon_addr",System.Data.SqlDbType.VarChar));
                            cmd.Parameters["@dwon_addr"].Value=file;
                            cmd.Connection.Open();
                            cmd.ExecuteNonQuery();
                            cmd.Connection.Close();
                            scriptstring="<script language=javascript> if(confirm(\"是否为该软件添加其它下载地址？\")){window.location.href='add_downaddr.aspx?id="+thisid+"';}";
                            scriptstring+="</script>";
                            Page.RegisterStartupScript("Setfirstfocus",scriptstring);
                        } else {
                            Response.Write("<script>alert(\"该文件名务服务上已存在,请更改文件名再上传\")</script>");
                        }
                    }
                    // Registered under the same key as the upload prompt. RegisterStartupScript
                    // ignores a key that is already registered, so after a successful upload the
                    // browser sees only the earlier prompt.
                    scriptstring="<script language=javascript> if(confirm(\"该软件还没有下载地址,是否现在就添加?\")){window.location.href='add_downaddr.aspx?id="+thisid+"';}";
                    scriptstring+="</script>";
                    Page.RegisterStartupScript("Setfirstfocus",scriptstring);
                }
            } else {
                Response.Write("<script>alert(\"此程序名已经存在,请更换程序名\")</script>");
            }
        }

    }
}

namespace gardavo.down_admin {

    /// <summary>
    /// Derives directly from Page rather than Basic_class, so it has none of the shared connection
    /// fields. Its only declared control is the allsoft DataGrid.
    /// </summary>
    public class admin_adrotator: System.Web.UI.Page {
        protected System.Web.UI.WebControls.DataGrid allsoft;
        private void Page_Load(object sender,System.EventArgs e) {
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        protected override void OnInit(EventArgs e) {
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            this.Load+=new System.EventHandler(this.Page_Load);
        }
    }
}
