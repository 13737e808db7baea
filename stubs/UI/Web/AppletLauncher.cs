// Stand-in for the platform's menu entry point: Applet.aspx?name=<applet moniker>&arg=<value>...
// makes the applet, runs the InitView overload that takes the given arguments and shows its page.
using System;
using System.Web;
using Welririx.Core;

namespace Welririx.UI.Web
{
	public class AppletLauncher : System.Web.UI.Page
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string name = Request.QueryString["name"];
			VisualApplet applet = string.IsNullOrEmpty(name) ? null : AppletSession.Current.Create(name);
			if (applet == null)
			{
				Fail("No applet named \"" + name + "\" is in this build.");
				return;
			}
			string[] values = Request.QueryString.GetValues("arg") ?? new string[0];
			Result result = applet.Open(Array.ConvertAll(values, delegate(string value) { return Argument(applet, value); }));
			if (result.HasFailed)
				Fail(result.Description);
			else if (applet.ViewPage == null)
				Fail(name + " opened no page.");
			else if (Request.QueryString["page"] != null)
				Response.Redirect(OtherPage(applet), false);
			else
				Response.Redirect(Welririx.UI.Web.Controls.Page.AppletUrl(applet), false);
		}

		/// <summary>"page=X.aspx": the applet's page X instead of its own, given the other query values.</summary>
		string OtherPage(VisualApplet applet)
		{
			applet.ViewPage = "~/" + Request.QueryString["page"];
			string url = Request.QueryString["page"] + "?AppletID=" + applet.AppletID;
			foreach (string key in Request.QueryString.AllKeys)
			{
				if (key != "name" && key != "arg" && key != "page")
					url += "&" + key + "=" + Server.UrlEncode(Request.QueryString[key]);
			}
			return url;
		}

		/// <summary>"IAddress:2" is the component of that interface with the key 2; "[2,3]" a list
		/// of numbers; other values are text.</summary>
		static object Argument(VisualApplet applet, string value)
		{
			if (value.StartsWith("[") && value.EndsWith("]"))
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				foreach (string item in value.Trim('[', ']').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					list.Add(Converter.CastToInt(item));
				return list;
			}
			int colon = value.IndexOf(':');
			if (colon < 2 || value[0] != 'I')
				return value;
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic || !assembly.GetName().Name.StartsWith("Welririx"))
					continue;
				foreach (Type type in assembly.GetTypes())
				{
					if (type.IsInterface && type.Name == value.Substring(0, colon) && typeof(Welririx.Core.Business.IComponent).IsAssignableFrom(type))
					{
						Welririx.Core.Business.IComponent component = (Welririx.Core.Business.IComponent)Monikers.CreateImplementation(type);
						component.CurrentUser = applet.CurrentUser;
						component.PrimaryKey = value.Substring(colon + 1);
						component.LoadByKey();
						return component;
					}
				}
			}
			return value;
		}

		/// <summary>Back to the start page, which tells why.</summary>
		void Fail(string message)
		{
			Response.Redirect("Default.aspx?message=" + HttpUtility.UrlEncode(message), false);
		}
	}
}
