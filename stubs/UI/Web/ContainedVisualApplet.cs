// Stand-in for the platform's contained applets: an applet whose page is a user control (its
// PageUrl, an .ascx) shown inside a container of another applet's page. Opened on its own, from
// the start page, it shows that control on ContainedApplet.aspx.
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public abstract class ContainedVisualApplet : ChildVisualApplet
	{
		/// <summary>What the platform puts before the ids of the control's controls: nothing, ids
		/// are plain here.</summary>
		protected string ControlDecorator { get { return ""; } }

		/// <summary>The user control the applet shows.</summary>
		public string ContainedControl { get { return PageUrl; } }

		/// <summary>Loads what the applet shows.</summary>
		protected virtual Result LoadPrimaryComponent()
		{
			return Result.Success;
		}

		/// <summary>The host asks the applet to show its record again.</summary>
		public Result LoadPrimaryKey(object key)
		{
			return LoadPrimaryComponent();
		}

		/// <summary>Hosted in a container: the applet shows its control.</summary>
		public override Result InitViewEx(object key, string id)
		{
			return InitView();
		}

		public override Result InitViewEx(object key, UserControlContainer container)
		{
			return InitView();
		}

		/// <summary>Opened on its own on the record: as when hosted, on its own page.</summary>
		public override Result InitView(object key)
		{
			Result result = OpenContained(null, null, new[] { key });
			return result.IsSuccess ? SetViewPage(PagePath + "/ContainedApplet.aspx") : result;
		}
	}

	/// <summary>The page of a contained applet opened on its own: it shows the applet's control in
	/// its holder.</summary>
	public class ContainedPage : Controls.Page
	{
		protected override void OnPreLoad(System.EventArgs e)
		{
			base.OnPreLoad(e);
			ContainedVisualApplet applet = Applet as ContainedVisualApplet;
			System.Web.UI.Control holder = FindControl("holder");
			if (applet == null || holder == null)
				return;
			System.Web.UI.Control control = LoadControl(applet.ContainedControl);
			control.ID = "contained";
			holder.Controls.Add(control);
		}
	}
}
