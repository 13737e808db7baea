// Stand-ins for the platform's web controls (Welririx.UI.Web.Controls): each is the ASP.NET
// control it is used as, rendered plainly.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A block of comments or HTML text: a multi-line text box.</summary>
	public class HTMLComments : TextBox
	{
		public HTMLComments()
		{
			TextMode = TextBoxMode.MultiLine;
			Rows = 10;
			Columns = 70;
		}
	}

	/// <summary>The bar at the top of a page: it shows the page's header title.</summary>
	public class NavigationBar : WebControl
	{
		public NavigationBar() : base(HtmlTextWriterTag.H2) { }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			Page page = Page as Page;
			writer.WriteEncodedText(page == null ? "" : page.HeaderTitle ?? "");
		}
	}

	/// <summary>A captioned group of controls: a panel drawn as a field set.</summary>
	public class GroupBox : Panel
	{
	}
}
