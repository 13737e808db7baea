// Stand-in for the platform's web application start: makes the database when it is absent.
using System;
using System.Web;
using Welririx.Core.Data;

namespace Welririx.UI.Web
{
	public class WebApplication : HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
			Database.EnsureCreated();
		}
	}
}
