using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	/// The RequestTypeDefinition.aspx class: the tabs of a request type (details, associated,
	/// e-mail, outputs, detail pages, SOP, impacts and severities), filled by RequestTypeApplet.
	/// </summary>
	public class RequestTypeDefinition : Page
	{
		protected TabPane tpRequestTypeDefinition;

		override protected void OnInit(EventArgs e)
		{
			this.HeaderTitle = "Request Type";
			base.OnInit(e);
		}
	}
}
