/*
 * A form that writes one stock record to an XML file named by the user, and reads it back.
 * Button1_Click runs all validators, parses the three number boxes, writes a stock element with
 * price, change and volume children through Write_Xml, and keeps the file name in the session.
 * look_Click checks only the name validators and lists the text of each child of the root element.
 * Msg_show reports results as a script alert.
 */
namespace lorravio
{
	using System;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    using System.Xml;
    using System.IO;
    using System.Text;

	public class xml : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox xml_name;
		protected System.Web.UI.WebControls.Button Button1;
         protected string filename;
         protected System.IO.FileStream filestream;
	     protected System.Web.UI.WebControls.Panel Panel1;
		 protected System.Web.UI.WebControls.RequiredFieldValidator nameisnull;
		 protected System.Web.UI.WebControls.RegularExpressionValidator nameisfull;
		 protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
		 protected System.Web.UI.WebControls.TextBox T_price;
		 protected System.Web.UI.WebControls.TextBox T_change;
		 protected System.Web.UI.WebControls.TextBox T_volume;
		 protected System.Web.UI.WebControls.RequiredFieldValidator priceisnull;
		 protected System.Web.UI.WebControls.RequiredFieldValidator ckchange;
		 protected System.Web.UI.WebControls.RequiredFieldValidator ck_volume;
         protected XmlTextWriter Xmlwrite;
		 protected System.Web.UI.WebControls.Button look;
		 protected System.Web.UI.WebControls.Label Label1;

         

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.look.Click += new System.EventHandler(this.look_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        private void Button1_Click(object sender, System.EventArgs e)
        {
              if(!Page.IsValid)
              {
                   return;
              }
              // The name is mapped under the site root. FileMode.Create makes a new file or
              // empties an existing one before any value is parsed.
              this.filename=Server.MapPath(xml_name.Text);
              this.filestream = new FileStream(filename, FileMode.Create);

              this.Xmlwrite = new XmlTextWriter(filestream, Encoding.Unicode);
              Xmlwrite.Formatting = Formatting.Indented;
              try
              {				   
                   // The parsing happens inside the try, so a badly formatted number goes to the
                   // failure message instead of ending the request.
                   Write_Xml(Xmlwrite, "msft",Convert.ToDouble(T_price.Text),Convert.ToDouble(T_change.Text),Convert.ToInt64(T_volume.Text));
				   Msg_show("添加成功",null);
   				   T_change.Text="";
				   T_price.Text="";
				   T_volume.Text="";
				   // The text boxes are cleared and the session is updated only after a successful
				   // write.
				   Session["xml_name"]=xml_name.Text;
				   
              }
              catch (System.Exception)
              {
				   Msg_show("添加失败,请注意输入类容的格式！",null);
              }
              finally
              {
                   // Closing the writer also closes the file stream under it, whether the write
                   // worked or failed.
                   Xmlwrite.Close();
              }
        }

		private void Write_Xml(XmlWriter writer,string symbol,double price,double change,long volume) 
		{
			// Write: <stock> </stock>
			writer.WriteStartElement("stock");
			// Write: <price> </price>
			writer.WriteElementString("price",XmlConvert.ToString(price));
			// Write : <change></change> 
			writer.WriteElementString("change",XmlConvert.ToString(change));
			// Write : <volume></volume>
			writer.WriteElementString("volume",XmlConvert.ToString(volume));
            writer.WriteEndElement();
		}

		private void Msg_show(string msg,string url)
		{
			// msg is put into the script as it is, inside single quotes. When url is given, the
			// browser is sent on after the alert.
			string msgs="<script language=javascript> alert('"+msg+"');";
			if(url!=null)
			{
				msgs=msgs+"window.location.href='"+url+"';";
			}
			msgs=msgs+"</script>";
			Response.Write(msgs);
		}

		private void look_Click(object sender, System.EventArgs e)
		{
			// Only the two name validators run here, so empty price, change or volume boxes do not
			// stop a read.
			nameisnull.Validate();
			nameisfull.Validate();
			if(!nameisnull.IsValid || !nameisfull.IsValid)
			{
				return;
			}
			XmlDocument xmldoc=new XmlDocument();
			string file=Server.MapPath(xml_name.Text);
			xmldoc.Load(file);
            XmlNode root=xmldoc.DocumentElement;
			Label1.Text="以下是读到的信息<br>";
			foreach(XmlNode node in root.ChildNodes)
			{
				// For a file written by Button1_Click, the root is stock and each child holds one
				// text node. For example, a price of 12.5 gives the line "12.5<br>".
				Label1.Text=Label1.Text+Convert.ToString(node.FirstChild.Value)+"<br>";
			}

		}
	}
}
