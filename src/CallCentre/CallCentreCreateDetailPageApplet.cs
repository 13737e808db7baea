using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CRM.CallCentre
{
	/// <summary>
	/// Edits one detail page: its description, dates and display order. Closes with no values once
	/// saved, so that the caller redraws its grid.
	/// </summary>
	public class CallCentreCreateDetailPageApplet : ChildVisualApplet
	{
		private const string m_DetailPage = "DetailPage";

		protected override string PageUrl
		{
			get { return PagePath + "/CallCentreCreateDetailPage.aspx"; }
		}

		public Result InitView(int nDetailPageKey, bool bIsNew)
		{
			IDetailPage oPage = (IDetailPage)NewComponent("Welririx.CRM.DetailPage");
			oPage.DetailPageKey = nDetailPageKey;
			Result res = oPage.LoadByKey();
			if (res.IsSuccess && !res.IsNoDataFound)
			{
				CompList.Add(oPage, m_DetailPage);
				res = OpenModalWindow(PageUrl, 500, 300, "Detail Page");
			}
			return res;
		}

		public Result InitView(int nDetailPageKey, bool bIsNew, bool bIsGlobal)
		{
			return InitView(nDetailPageKey, bIsNew);
		}

		public Result OnSave()
		{
			Result res = ((IDetailPage)CompList.GetByID(m_DetailPage)).Update();
			if (res.IsSuccess)
			{
				res = CloseModalView();
			}
			return res;
		}
	}
}
