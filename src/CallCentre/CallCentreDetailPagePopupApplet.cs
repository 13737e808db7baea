using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CRM.CallCentre
{
	/// <summary>
	/// Asks for the class name of a page to add as a detail page, and closes with it.
	/// </summary>
	public class CallCentreDetailPagePopupApplet : ChildVisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/CallCentreDetailPagePopup.aspx"; }
		}

		public override Result InitView(object arg)
		{
			return OpenModalWindow(PageUrl, 400, 200, "Detail Page");
		}

		public Result OnSelect()
		{
			string sClassName = (GetControlValue("ebClassName") as string ?? "").Trim();
			if (sClassName == "")
			{
				return OpenMessageBox("Enter the page's class name.");
			}
			return CloseModalView(sClassName);
		}
	}
}
