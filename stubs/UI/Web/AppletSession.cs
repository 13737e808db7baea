// Stand-in for the platform's applet host: the applets of one user's session, found by id.
using System;
using System.Collections.Generic;
using System.Web;
using Welririx.Core;
using Welririx.Core.Users;

namespace Welririx.UI.Web
{
	public class AppletSession
	{
		readonly Dictionary<string, VisualApplet> m_Applets = new Dictionary<string, VisualApplet>();
		int m_NextId;

		[ThreadStatic] static AppletSession t_Current;
		readonly System.Collections.Hashtable m_Values = new System.Collections.Hashtable();

		public User User { get; private set; }

		/// <summary>Values the applets of the session share.</summary>
		public System.Collections.Hashtable Values { get { return m_Values; } }

		public AppletSession(User user)
		{
			User = user;
		}

		/// <summary>The applets of the current ASP.NET session, made on its first use.</summary>
		public static AppletSession Current
		{
			get
			{
				if (HttpContext.Current == null)
					return t_Current;
				HttpSessionStateBase session = new HttpSessionStateWrapper(HttpContext.Current.Session);
				AppletSession applets = session["Welririx.Applets"] as AppletSession;
				if (applets == null)
				{
					applets = new AppletSession(User.FromConfiguration());
					session["Welririx.Applets"] = applets;
				}
				return applets;
			}
		}

		/// <summary>Makes the applet a moniker names and sets its default values; null when no
		/// class of that name is an applet.</summary>
		public VisualApplet Create(string moniker)
		{
			VisualApplet applet = Monikers.Create(moniker) as VisualApplet;
			if (applet == null)
				return null;
			t_Current = this;
			applet.AppletID = (++m_NextId).ToString();
			applet.AppletSession = this;
			applet.CompList.User = User;
			m_Applets[applet.AppletID] = applet;
			applet.Start();
			return applet;
		}

		public VisualApplet Get(string id)
		{
			VisualApplet applet;
			return id != null && m_Applets.TryGetValue(id, out applet) ? applet : null;
		}
	}
}
