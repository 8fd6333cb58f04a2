/*
 * Lists every way to pick one value from each of the seven arrays, in order t1 to t7, that passes
 * fixed rules: each step between some neighbouring values is limited, and the total must lie
 * strictly between min and max. The seven nested loops keep their indices in class fields a to g,
 * with e1 used so the name does not clash with the event argument e. Each match is written as a
 * run of digits followed by a line break, and the count of matches is written at the end.
 */
namespace gardavo { 
	public class WebForm1 : System.Web.UI.Page {        
		private void Page_Load(object sender, System.EventArgs e)
		{   
			for(a=0;a<t1.Length;a++)//a段
			for(b=0;b<t2.Length;b++)//b段
			for(c=0;c<t3.Length;c++)//c段
			for(d=0;d<t4.Length;d++)//d段
			for(e1=0;e1<t5.Length;e1++)//e段
            for(f=0;f<t6.Length;f++)//f段
			for(g=0;g<t7.Length;g++)//g段
			{
				// The single & evaluates every test. For example 6,5,2,8,6,1,6 passes: 2-5≤5,
				// 8-2=6≥5, 6-8≤5, 1-6≤5, 6-1=5≥5, and the sum 34 lies between 28 and 35, so
				// "6528616" is printed.
				if(t3[c]-t2[b]<=5&t6[f]-t5[e1]<=5&t4[d]-t3[c]>=5&t7[g]-t6[f]>=5&t5[e1]-t4[d]<=5&t1[a]+t2[b]+t3[c]+t4[d]+t5[e1]+t6[f]+t7[g]<max&t1[a]+t2[b]+t3[c]+t4[d]+t5[e1]+t6[f]+t7[g]>min)
                {
					Response.Write(t1[a]);				
					Response.Write(t2[b]);
					Response.Write(t3[c]);
					Response.Write(t4[d]);
					Response.Write(t5[e1]);
					Response.Write(t6[f]);
					Response.Write(t7[g]);
					Response.Write("<br>");
					h++;
				}
							
			}
			// h is a field that starts at 0 and rises by one for each printed line, so this is the
			// number of matches.
			Response.Write(h);
			
			
		}
		private int[] t1={2,4,6,8};
		private int[] t2={1,3,5,7};
		private int[] t3={0,1,2,3,4,5};
		private int[] t4={6,8};
		private int[] t5={6,8};
		private int[] t6={1,3,5};
		private int[] t7={0,2,4,6,8};
		int[] p1={-1,6,6,5,6};
		int a;int b;int c;int d;int e1;int f;int g;
		int min=28;
		int max=35;
		int h=0;
		#region Web 窗体设计器生成的代码
		override protected void OnInit(System.EventArgs e) {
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
		private void InitializeComponent() {    
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion 		
	}
}
