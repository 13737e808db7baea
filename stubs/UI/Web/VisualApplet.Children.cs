// Stand-in for the platform's applets, continued: the child applets a page hosts in its controls
// (a contact or address control: each a VisualDelegate of the page's applet), calls into them by
// method name, the session values shared by a user's applets, and message boxes that ask a
// question and hand the answer to a delegate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welririx.Core;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>A child applet hosted in a control of its parent's page.</summary>
	public class VisualDelegate
	{
		public string Moniker { get; set; }
		public string AppletID { get; set; }
		/// <summary>The component path of the parent that the child's PrimaryKey fills.</summary>
		public string Bind { get; set; }
		public VisualApplet Applet { get; set; }
	}

	public class EnhancedVisualDelegate : VisualDelegate
	{
	}

	public enum PageValidationMode { Page, SubProcessBox }

	public abstract partial class VisualApplet
	{
		readonly List<VisualDelegate> m_ChildDelegates = new List<VisualDelegate>();

		public List<VisualDelegate> ChildDelegates { get { return m_ChildDelegates; } }
		public bool InChildEnum { get; set; }
		public PageValidationMode PageValidationMode { get; set; }

		/// <summary>The hosted child of that moniker, made on first use.</summary>
		public VisualDelegate FindChild(string moniker)
		{
			VisualDelegate found = m_ChildDelegates.Find(delegate(VisualDelegate d) { return d.Moniker == moniker; });
			if (found != null)
				return found;
			VisualApplet child = AppletSession.Create(moniker);
			if (child == null)
				return null;
			child.ParentApplet = this;
			child.Open();
			found = new VisualDelegate { Moniker = moniker, AppletID = child.AppletID, Applet = child };
			StandIns.ControlStandIn control = child as StandIns.ControlStandIn;
			if (control != null)
				control.LoadKey(Binding.GetValue(CompList, control.Bind));
			m_ChildDelegates.Add(found);
			return found;
		}

		public Result CancelChildApplets()
		{
			m_ChildDelegates.Clear();
			ActiveChild = null;
			return Result.Success;
		}

		/// <summary>Lets go of the hosted children the test picks.</summary>
		public Result CancelChildApplets(Func<VisualDelegate, bool> which)
		{
			m_ChildDelegates.RemoveAll(delegate(VisualDelegate d) { return which(d); });
			return Result.Success;
		}

		/// <summary>Lets go of the hosted child of that applet id.</summary>
		public Result RemoveChild(string appletId)
		{
			m_ChildDelegates.RemoveAll(delegate(VisualDelegate d) { return d.AppletID == appletId; });
			return Result.Success;
		}

		/// <summary>Lets go of the hosted child of a page extension.</summary>
		public Result RemoveExtensionChild(AgencyPageExtension extension)
		{
			m_ChildDelegates.RemoveAll(delegate(VisualDelegate d) { return d.Moniker == extension.ChildMoniker; });
			return Result.Success;
		}

		/// <summary>Hosts a child applet in a container of the page and opens it on the arguments.</summary>
		public Result AddChildAppletEx(object context, string moniker, string containerId, object data, params object[] args)
		{
			VisualDelegate child = FindChild(moniker);
			if (child == null)
				return new Result(1, ResultSeverity.Error, "No applet named " + moniker + ".");
			child.Bind = containerId;
			return child.Applet.OpenContained(data, containerId, args);
		}

		/// <summary>Opens the viewer a grid column zooms to on a row's key; a viewer can then step
		/// through the keys of the grid's other rows.</summary>
		public Result Zoom(string moniker, object key, IList keys)
		{
			Result result = CallChildApplet(moniker, null, key);
			InfoViewerApplet viewer = ActiveChild as InfoViewerApplet;
			if (viewer != null)
				viewer.RecordKeys = keys;
			return result;
		}

		/// <summary>Opens the applet in a container on the arguments: InitViewEx(data, container,
		/// argument) when it has one, else InitViewEx(argument, container).</summary>
		internal Result OpenContained(object data, string containerId, object[] args)
		{
			MethodInfo withArgument = GetType().GetMethod("InitViewEx", new[] { typeof(object), typeof(string), typeof(object) });
			if (withArgument != null && args != null && args.Length == 1)
				return (Result)withArgument.Invoke(this, new object[] { data, containerId, args[0] });
			return InitViewEx(args != null && args.Length > 0 ? args[0] : null, containerId);
		}

		/// <summary>Checks the entries of the hosted children: a success of severity Info when all
		/// are valid.</summary>
		public Result ValidateChildApplets()
		{
			Result result = new Result(0, ResultSeverity.Info, "");
			foreach (VisualDelegate child in m_ChildDelegates.ToArray())
				result += child.Applet.OnValidate();
			return result;
		}

		/// <summary>True while a lookup the applet opened shows in a window of its own.</summary>
		public bool PerformToWindow { get; set; }

		/// <summary>Opens another applet in this one's place, with no callback.</summary>
		public Result OpenApplet(string moniker, params object[] args)
		{
			return CallChildApplet(moniker, null, args);
		}

		/// <summary>True when the user holds the access right.</summary>
		public bool HasRight(long accessId)
		{
			return CurrentUser.HasAccess((int)accessId);
		}

		/// <summary>Shows a tab of a tab pane.</summary>
		public Result SetCurrentTab(string tabPaneId, string tabId)
		{
			return SetControlValue(tabPaneId, tabId);
		}

		/// <summary>Disables every control below the one given.</summary>
		public void DisableAllControls(System.Web.UI.Control root)
		{
			foreach (System.Web.UI.WebControls.WebControl control in Controls.Page.All<System.Web.UI.WebControls.WebControl>(root))
				control.Enabled = false;
		}

		/// <summary>The single value a one-element array holds; anything else as it is.</summary>
		public static object UnwrapArray(object value)
		{
			object[] array = value as object[];
			return array != null && array.Length == 1 ? array[0] : value;
		}

		/// <summary>Runs a method of the applet a context names.</summary>
		public static Result CallEventProc(VisualContext context, string method, object data = null, bool refresh = false)
		{
			VisualApplet applet;
			Result result = GetAppletInstance(out applet, context);
			return result.IsSuccess ? applet.Call(method, new object[0]) : result;
		}

		public object GetDelegateProperty(VisualDelegate child, string name)
		{
			PropertyInfo property = child.Applet.GetType().GetProperty(name);
			return property == null ? null : property.GetValue(child.Applet, null);
		}

		/// <summary>Runs a public method of a hosted child.</summary>
		public Result CallChildApplet(VisualDelegate child, string method, params object[] args)
		{
			return child.Applet.Call(method, args);
		}

		/// <summary>Runs a method of the applet of that id, or opens the applet of that moniker when
		/// no id is given (its close calls the delegate).</summary>
		public static Result CallEventProc(string appletId, string moniker, string method, object data, string sourceId, System.Web.UI.Page page, EventDelegate onClose, params object[] args)
		{
			AppletSession session = AppletSession.Current;
			VisualApplet applet = appletId == null ? null : session.Get(appletId);
			if (applet != null)
				return applet.Call(method, args);
			Controls.Page shown = page as Controls.Page;
			if (shown == null || shown.Applet == null)
				return new Result(1, ResultSeverity.Error, "No applet to open " + moniker + " from.");
			return shown.Applet.CallChildApplet(moniker, onClose, args);
		}

		Result Call(string method, object[] args)
		{
			args = args ?? new object[0];
			foreach (MethodInfo info in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				ParameterInfo[] parameters = info.GetParameters();
				if (info.Name != method)
					continue;
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
					return (Result)info.Invoke(this, new object[] { args });
				if (parameters.Length == args.Length && Array.TrueForAll(parameters, p => args[p.Position] == null || p.ParameterType.IsInstanceOfType(args[p.Position])))
					return (Result)info.Invoke(this, args);
			}
			return new Result(1, ResultSeverity.Error, GetType().FullName + " has no method " + method + ".");
		}

		VisualDelegate m_ParentDelegate;

		/// <summary>The delegate by which the applet's parent holds it (a hosted control or an
		/// opened child), null for an applet opened from the start page.</summary>
		public VisualDelegate ParentDelegate
		{
			get { return ParentApplet == null ? null : m_ParentDelegate ?? ParentApplet.m_ChildDelegates.Find(delegate(VisualDelegate d) { return d.Applet == this; }); }
		}

		/// <summary>The applet a context names by its applet id.</summary>
		public static Result GetAppletInstance(out VisualApplet applet, VisualContext context)
		{
			applet = AppletSession.Current.Get(context.AppletID);
			return applet == null ? new Result(1, ResultSeverity.Error, "No applet " + context.AppletID + ".") : Result.Success;
		}

		/// <summary>Runs a public method of the applet by name.</summary>
		public Result Execute(string method, params object[] args)
		{
			return Call(method, args);
		}

		public Result SetComponentProperty(string path, object value)
		{
			Binding.SetValue(CompList, path, value);
			return Result.Success;
		}

		/// <summary>Sets a property of the component of that id as its property rules do: a key set
		/// on a sub-component must name a row of its table.</summary>
		public Result SetComponentProperty(string id, string path, object value)
		{
			Result result = SetComponentProperty(id + "." + path, value);
			int last = path.LastIndexOf('.');
			Welririx.Core.Business.Component owner = (last < 0 ? null : Binding.GetValue(CompList, id + "." + path.Substring(0, last))) as Welririx.Core.Business.Component;
			if (owner == null || owner.Map.Table == null || owner.Map.Key.Property.Name != path.Substring(last + 1) || string.IsNullOrEmpty(Convert.ToString(value)))
				return result;
			Welririx.Core.Business.Component found = (Welririx.Core.Business.Component)Activator.CreateInstance(owner.GetType());
			found.CurrentUser = CurrentUser;
			found.PrimaryKey = value;
			found.LoadByKey();
			string name = path.Substring(0, last);
			return found.IsLoaded ? result : new Result(1, ResultSeverity.Error, value + " is not a valid " + name.Substring(name.LastIndexOf('.') + 1) + ".");
		}

		#region message boxes
		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type)
		{
			return OpenMessageBox(text);
		}

		/// <summary>Asks a question; the answer (the button's name as the code names it:
		/// MessageBoxButton.Yes.ToString(), …) goes to the delegate. A Yes/No question (by its type
		/// or its buttons) offers both answers.</summary>
		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate onAnswer, CmdShowMessageBox.MessageBoxButton buttons)
		{
			bool yesNo = buttons == CmdShowMessageBox.MessageBoxButton.YesNo || type == CmdShowMessageBox.MessageBoxType.YesNo || type == CmdShowMessageBox.MessageBoxType.Question;
			bool okCancel = buttons == CmdShowMessageBox.MessageBoxButton.OKC || type == CmdShowMessageBox.MessageBoxType.EntryOkCancel;
			return Ask(text, onAnswer, yesNo ? new[] { CmdShowMessageBox.MessageBoxButton.Yes.ToString(), CmdShowMessageBox.MessageBoxButton.No.ToString() } : okCancel ? new[] { "OK", "Cancel" } : new[] { buttons.ToString() });
		}

		public Result OpenMessageBox(string text, EventDelegate onAnswer, params CmdShowMessageBox.MessageBoxButton[] buttons)
		{
			return Ask(text, onAnswer, Array.ConvertAll(buttons, delegate(CmdShowMessageBox.MessageBoxButton b) { return b.ToString(); }));
		}

		Result Ask(string text, EventDelegate onAnswer, string[] answers)
		{
			Client.Question = new ClientQuestion { Text = text, OnAnswer = onAnswer, Answers = answers };
			return Result.Success;
		}
		#endregion
	}

	/// <summary>A question shown on the next page, with a button per answer.</summary>
	public class ClientQuestion
	{
		public string Text { get; set; }
		public string[] Answers { get; set; }
		public EventDelegate OnAnswer { get; set; }
	}
}

namespace Welririx.UI.Web
{
	/// <summary>A page extension: a user control (AppletName, its path) an agency adds to a page,
	/// and the child applet (ChildMoniker) it hosts.</summary>
	public class AgencyPageExtension
	{
		public string AppletName { get; set; }
		public string AppletMoniker { get { return AppletName; } }
		public string ChildMoniker { get; set; }
	}

	public class AgencyPageExtensionColl : List<AgencyPageExtension>
	{
		public List<AgencyPageExtension> List { get { return this; } }
	}

	/// <summary>The container an extension's user control is loaded into.</summary>
	public class AgencyExtensionContainer : System.Web.UI.WebControls.Panel
	{
		public AgencyExtensionContainer(string containerClientId, AgencyPageExtension extension)
		{
			Extension = extension;
		}

		public AgencyPageExtension Extension { get; private set; }
		/// <summary>Layout hints: the container stretches with the page.</summary>
		public bool FollowsBottomEdge { get; set; }
		public bool FollowsRightEdge { get; set; }
	}

	/// <summary>The extensions swapped into a container: a control holding their containers.</summary>
	public class CmdSwapAgencyView : System.Web.UI.Control
	{
	}

	public static class ServerControlUtils
	{
		/// <summary>Loads each extension's user control into its container, and hands back a control
		/// holding the containers.</summary>
		public static Result SwapPageExtensionColl(List<AgencyPageExtension> extensions, VisualContext context, string containerClientId, System.Collections.ArrayList containers, out CmdSwapAgencyView swap)
		{
			swap = new CmdSwapAgencyView();
			foreach (AgencyExtensionContainer container in containers)
			{
				AgencyPageExtensionColl one = new AgencyPageExtensionColl { container.Extension };
				if (context.Page != null)
					AddPageExtensionCollection(one, null, container);
				swap.Controls.Add(container);
			}
			return Result.Success;
		}

		/// <summary>Adds each extension's user control to the form; one whose file is missing is named instead.</summary>
		public static Result AddPageExtensionCollection(AgencyPageExtensionColl coll, string pageName, System.Web.UI.Control form)
		{
			foreach (AgencyPageExtension extension in coll)
			{
				string path = "~/" + extension.AppletName;
				if (System.IO.File.Exists(System.Web.Hosting.HostingEnvironment.MapPath(path) ?? path))
					form.Controls.Add(((System.Web.UI.TemplateControl)form.Page).LoadControl(path));
				else
					form.Controls.Add(new System.Web.UI.LiteralControl("<p>Detail page " + System.Web.HttpUtility.HtmlEncode(extension.AppletName) + " (not made yet).</p>"));
			}
			return Result.Success;
		}
	}
}
