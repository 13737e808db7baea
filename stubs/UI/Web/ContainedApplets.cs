// Stand-in for the platform's contained applets (Welririx.UI.Web.ContainedVisualApplet): an applet
// that shows its user control inside a container of its parent's page (a UserControlContainer whose
// Moniker names it), or as a window of its own. Opened on its own, from the start page, it shows
// that control on ContainedApplet.aspx.
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public abstract class ContainedVisualApplet : ChildVisualApplet
	{
		/// <summary>The id of the container the applet shows in; null until a host opens it there.</summary>
		public string Container { get; private set; }

		/// <summary>The key of the record the applet shows: the one its host opened it on.</summary>
		public object PrimaryKey { get; private set; }

		/// <summary>The context of the applet's rules.</summary>
		protected VisualContext Context { get { return VContext; } }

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

		/// <summary>Hosted in a container of that id: the applet shows its control.</summary>
		public override Result InitViewEx(object key, string id)
		{
			return InitView();
		}

		/// <summary>Opened on its own on the record: as when hosted, on its own page.</summary>
		public override Result InitView(object key)
		{
			Result result = OpenContained(null, null, new[] { key });
			return result.IsSuccess ? SetViewPage(PagePath + "/ContainedApplet.aspx") : result;
		}

		/// <summary>Opens the applet inside a container of its host's page, on the key the host
		/// gives: its user control (PageUrl) shows there.</summary>
		public override Result InitViewEx(object key, UserControlContainer container)
		{
			PrimaryKey = key;
			Container = container.ID;
			Result result = SetViewPage(PageUrl);
			return container.Page == null ? result : container.LoadContent(PageUrl);
		}

		/// <summary>Closes the applet's window: its close runs the parent's callback.</summary>
		public new Result CloseModalView(params object[] values)
		{
			return CloseModalView(true, values);
		}

		/// <summary>Closes the window; clean tells the applet to let go of what it holds.</summary>
		protected new virtual Result CloseModalView(bool clean, params object[] values)
		{
			return base.CloseModalView(true, values);
		}

		/// <summary>Closes the window and hands the values to the delegate its parent holds it by.</summary>
		protected Result CloseModalView(VisualDelegate parent, params object[] values)
		{
			return base.CloseModalView(true, values);
		}

		/// <summary>Runs a method of the parent applet by name.</summary>
		public Result CallParentDelegate(string method, params object[] args)
		{
			return ParentApplet == null ? Result.Success : ParentApplet.Execute(method, args);
		}

		/// <summary>Lets go of what the applet holds: its state.</summary>
		protected Result CleanUpApplet()
		{
			CleanUpStateSettings();
			return CleanUp();
		}
	}

	/// <summary>The page of a contained applet, or of a record browser's detail applet, opened on
	/// its own: it shows the applet's control in its holder.</summary>
	public class ContainedPage : Controls.Page
	{
		protected override void OnPreLoad(System.EventArgs e)
		{
			base.OnPreLoad(e);
			ContainedVisualApplet applet = Applet as ContainedVisualApplet;
			BrowserDetailApplet detail = Applet as BrowserDetailApplet;
			System.Web.UI.Control holder = FindControl("holder");
			if (applet == null && detail == null || holder == null)
				return;
			System.Web.UI.Control control = LoadControl(applet != null ? applet.ContainedControl : detail.DetailUrl);
			control.ID = "contained";
			holder.Controls.Add(control);
		}
	}
}
