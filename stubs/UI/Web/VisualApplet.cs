// Stand-in for the platform's applets (Welririx.UI.Web): the controllers of the module's pages.
// An applet lives in the user's AppletSession, keeps its components in CompList and its state in
// SaveStateValue/GetStateValue, and names the page to show through SetViewPage/OpenWindow.
using System;
using System.Collections;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Users;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
	/// <summary>The callback of a closing child applet or an answered question.</summary>
	public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{

	public abstract partial class VisualApplet
	{
		readonly Hashtable m_State = new Hashtable();
		readonly ComponentList m_CompList = new ComponentList();

		public string AppletID { get; internal set; }
		public AppletSession AppletSession { get; internal set; }

		/// <summary>The page the applet shows now, as its code named it.</summary>
		public string ViewPage { get; internal set; }

		public ComponentList CompList { get { return m_CompList; } }
		public User CurrentUser { get { return AppletSession.User; } }

		/// <summary>The folder of the module's pages: the root of the web application.</summary>
		protected string PagePath { get { return "~"; } }
		protected virtual string PageUrl { get { return null; } }

		protected virtual Result SetDefaultValues() { return Result.Success; }
		protected virtual Result InitialLoad() { return Result.Success; }
		protected virtual void CleanUpStateSettings() { }
		/// <summary>Lets go of what the applet holds; it holds nothing outside its state here.</summary>
		public virtual Result CleanUp() { return Result.Success; }

		public virtual Result InitView() { return SetViewPage(PageUrl); }
		public virtual Result InitView(object arg) { return InitView(); }

		#region state
		public void SaveStateValue(string key, object value) { m_State[key] = value; }
		public object GetStateValue(string key) { return m_State[key]; }
		public void ClearStateValue(string key) { m_State.Remove(key); }
		#endregion

		#region components
		public IComponent NewComponent(string moniker)
		{
			IComponent component = Monikers.Create(moniker) as IComponent;
			if (component != null)
				component.CurrentUser = CurrentUser;
			return component;
		}

		public T NewComponent<T>() where T : class
		{
			T component = Monikers.CreateImplementation(typeof(T)) as T;
			if (component is IComponent)
				((IComponent)component).CurrentUser = CurrentUser;
			return component;
		}

		/// <summary>Adds a component to the list under an id, in place of one of that id.</summary>
		public Result AddComponent(IComponent component, string id)
		{
			return CompList.Add(component, id);
		}

		public IComponent NewComponent(string moniker, User user)
		{
			IComponent component = NewComponent(moniker);
			if (component != null && user != null)
				component.CurrentUser = user;
			return component;
		}
		#endregion

		#region pages
		/// <summary>True from the time a page is set until the page's first load: a page shown
		/// again when a window over it closes is not loaded again.</summary>
		public bool PageNeedsLoad { get; internal set; }

		protected Result SetViewPage(string url)
		{
			ViewPage = url;
			PageNeedsLoad = true;
			return Result.Success;
		}

		/// <summary>A window is plainly another page.</summary>
		protected Result OpenWindow(string url, int width, int height)
		{
			return SetViewPage(url);
		}

		protected Result OpenWindow(string url)
		{
			return SetViewPage(url);
		}

		/// <summary>A window over the applet's page: CloseModalView returns to the page below.</summary>
		protected Result OpenModalWindow(string url, int width, int height, string title)
		{
			if (ViewPage != null)
				PushWindow();
			return SetViewPage(url);
		}

		protected Result OpenModalWindow(string url, int width, int height)
		{
			return OpenModalWindow(url, width, height, null);
		}

		/// <summary>The page now showing this applet, null outside a request.</summary>
		public System.Web.UI.Page CurrentPage { get; internal set; }

		/// <summary>The value of a control as the client holds it: a grid's GridState, a tree's
		/// TreeSelectionState, a box's text, a check box's state; a grid the applet shows gets
		/// its state here; null for an unknown control.</summary>
		public object GetControlValue(string id)
		{
			object value = Client.GetValue(id);
			Controls.Grid grid = value == null ? FindControl(id) as Controls.Grid : null;
			return grid != null ? grid.State : value;
		}
		#endregion

		#region child applets
		EventDelegate m_OnClose;

		public VisualApplet ParentApplet { get; private set; }

		/// <summary>The child applet shown in this applet's place until it closes.</summary>
		public VisualApplet ActiveChild { get; private set; }

		public bool IsClosed { get; private set; }

		/// <summary>Opens another applet in this one's place; its close calls back with its values.</summary>
		public Result CallChildApplet(string moniker, EventDelegate onClose, params object[] args)
		{
			VisualApplet child = AppletSession.Create(moniker);
			if (child == null)
				return new Result(1, ResultSeverity.Error, "No applet named " + moniker + ".");
			child.ParentApplet = this;
			child.m_OnClose = onClose;
			child.m_ParentDelegate = new VisualDelegate { Moniker = moniker, AppletID = child.AppletID, Applet = child };
			Result result = child.Open(args);
			if (result.IsSuccess && child.ViewPage != null && !child.IsClosed)
				ActiveChild = child;
			return result;
		}

		/// <summary>Closes the applet and hands its values to the parent's callback.</summary>
		public Result CloseView(params object[] values)
		{
			return CloseView(true, values);
		}

		/// <summary>Closes the applet; the parent's callback gets the values when notify is true.</summary>
		public Result CloseView(bool notify, params object[] values)
		{
			CleanUpStateSettings();
			IsClosed = true;
			if (ParentApplet != null)
			{
				// A contained applet shows its control afresh once a child it opened closes.
				if (ParentApplet.ActiveChild == this && ParentApplet is ContainedVisualApplet)
					ParentApplet.PageNeedsLoad = true;
				ParentApplet.ActiveChild = null;
				// A message the applet opened as it closed shows on the page below.
				ParentApplet.Client.Messages.AddRange(Client.Messages);
				Client.Messages.Clear();
			}
			return m_OnClose == null || !notify ? Result.Success : m_OnClose(values);
		}

		#endregion

		#region engine: the calls the pages and the launcher make
		internal Result Start()
		{
			return SetDefaultValues();
		}

		/// <summary>Runs the InitView overload that takes these arguments, converting text to the
		/// parameter types where it must.</summary>
		public Result Open(params object[] args)
		{
			args = args ?? new object[0];
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name == "InitView" && parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
					return (Result)method.Invoke(this, new object[] { args });
			}
			MethodInfo best = null;
			object[] bestArgs = null;
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				object[] converted;
				if (method.Name == "InitView" && TryConvert(method.GetParameters(), args, out converted) && (best == null || Loose(method) < Loose(best)))
				{
					best = method;
					bestArgs = converted;
				}
			}
			if (best != null)
				return (Result)best.Invoke(this, bestArgs);
			return new Result(1, ResultSeverity.Error, GetType().FullName + " has no InitView for " + args.Length + " argument(s).");
		}

		/// <summary>Runs when the applet's page first loads.</summary>
		public Result LoadPage()
		{
			return InitialLoad();
		}

		/// <summary>How many parameters take any object: the overload with fewer fits better.</summary>
		static int Loose(MethodInfo method)
		{
			return Array.FindAll(method.GetParameters(), delegate(ParameterInfo p) { return p.ParameterType == typeof(object); }).Length;
		}

		static bool TryConvert(ParameterInfo[] parameters, object[] args, out object[] converted)
		{
			converted = new object[args.Length];
			if (parameters.Length != args.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				object arg = args[i];
				if (arg == null || type.IsInstanceOfType(arg))
					converted[i] = arg;
				else if (arg is string && (type.IsPrimitive || type == typeof(DateTime) || type == typeof(decimal)))
				{
					try { converted[i] = Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture); }
					catch (FormatException) { return false; }
				}
				else
					return false;
			}
			return true;
		}
		#endregion
	}

	public class ChildVisualApplet : VisualApplet
	{
	}
}
