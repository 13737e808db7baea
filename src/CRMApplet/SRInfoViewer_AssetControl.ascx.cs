/*
 * Code-behind for a user control that holds one asset control field and runs nothing when it
 * loads.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace CRMApplet
{
	public class SRInfoViewer_AssetControl : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.AssetControl ACAssetParam;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
