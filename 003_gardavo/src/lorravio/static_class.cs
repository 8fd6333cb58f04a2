/*
 * Helpers that pages call from DataGrid item events. Each one acts only on the item types it
 * checks. Set_Page rewrites the pager row's links and current-page label and appends a total-page
 * label. Set_del adds a browser confirm to the delete link of data and edit rows.
 */
using System;
using System.Web.UI.WebControls;

namespace lorravio.class_data
{
	/// <summary>
	/// static_class 的摘要说明:DataGrid 共用的分页格式与删除确认。
	/// </summary>
	public class static_class
	{
		/// 分页栏:链接显示为 [n],当前页为 第n页,后面加上总页数
		public static void Set_Page(DataGridItemEventArgs e,DataGrid g)
		{
			if(e.Item.ItemType==ListItemType.Pager)
			{
				TableCell pager=(TableCell)e.Item.Controls[0];
				Label pp=new Label();
				pp.EnableViewState=false;
				pager.Controls.Add(pp);
				pp.Text="&nbsp;&nbsp;&nbsp;&nbsp;共"+g.PageCount+"页";
				for(int i=0;i<pager.Controls.Count;i+=2)
				{
					if(pager.Controls[i] is LinkButton)
						((LinkButton)pager.Controls[i]).Text="["+((LinkButton)pager.Controls[i]).Text+"]";
					else
						((Label)pager.Controls[i]).Text="<font color=\"#FF0000\">第"+((Label)pager.Controls[i]).Text+"页</font>";
				}
			}
		}

		/// 删除按钮(第 cell 列)加上确认
		public static void Set_del(DataGridItemEventArgs e,int cell)
		{
			if(e.Item.ItemType==ListItemType.Item||e.Item.ItemType==ListItemType.AlternatingItem||e.Item.ItemType==ListItemType.EditItem)
				((LinkButton)e.Item.Cells[cell].Controls[0]).Attributes.Add("onclick","return confirm('您确认要删除此栏目?');");
		}
	}
}
