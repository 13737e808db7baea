// Stand-in for the platform's page base (Welririx.UI.Web.Controls.Page). A page shows one applet,
// found by the AppletID in its URL: on its first load it runs the applet's InitialLoad, on a
// post-back it writes the posted values into the bound components, and before rendering it fills
// the bound controls from the components, or goes to the page the applet turned to (its open
// child's, or its parent's once it closed).
using System;

namespace Welririx.UI.Web.Controls
{
	public class Page : System.Web.UI.Page
	{
		public string HeaderTitle { get; set; }
		public VisualApplet Applet { get; private set; }

		/// <summary>This page's path, as "~/Name.aspx".</summary>
		public string ViewPage { get { return AppRelativeVirtualPath; } }

		/// <summary>The address that shows an applet's current page.</summary>
		public static string AppletUrl(VisualApplet applet)
		{
			return applet.ViewPage + (applet.ViewPage.Contains("?") ? "&" : "?") + "AppletID=" + applet.AppletID;
		}

		protected override void OnLoad(EventArgs e)
		{
			Applet = AppletSession.Current.Get(Request["AppletID"]);
			if (Applet == null)
				throw new InvalidOperationException("This page has no applet: open it from Default.aspx.");
			Applet.CurrentPage = this;
			if (IsPostBack)
				Binding.Write(this, Applet.CompList);
			else
				Applet.LoadPage();
			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			VisualApplet shown = Applet;
			while (shown != null && shown.ActiveChild != null)
				shown = shown.ActiveChild;
			while (shown != null && shown.IsClosed)
				shown = shown.ParentApplet;
			string page = shown == null || shown.ViewPage == null ? null : shown.ViewPage.Split('?')[0];
			if (shown != Applet || (page != null && !string.Equals(page, ViewPage, StringComparison.OrdinalIgnoreCase)))
			{
				Response.Redirect(shown == null ? "~/Default.aspx" : AppletUrl(shown), false);
				Context.ApplicationInstance.CompleteRequest();
				return;
			}
			Binding.Read(this, Applet.CompList);
			if (Header != null && !string.IsNullOrEmpty(HeaderTitle))
				Title = HeaderTitle;
		}
	}
}
