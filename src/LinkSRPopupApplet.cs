/*
 * Runs the modal popup for choosing a parent service request to link to. InitView(int) stores the
 * current incident number, and OpenServiceRequestLookupLite passes it on to a lookup child applet.
 * CallBackDelegate copies the chosen key into ebLinkTo, and OnLinkSR closes the popup returning
 * that field's value; ClosePopupNoAction closes it returning false instead.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Diagnostics;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Data.Paging;
using Welririx.Search;

namespace Welririx.CRM
{	
	public class LinkSRPopupApplet : Welririx.UI.Web.ChildVisualApplet
	{			
		
		protected override string PageUrl
		{
			get {return PagePath + "/LinkSRPopup.aspx";}
		}
 

		protected override Result SetDefaultValues()
    	{
			Result result = Result.Success;
			
			result = base.SetDefaultValues();

			if(result.IsSuccess)
                result = CompList.Clear();

			return result;
		}

        /// <summary>
        /// Clean Up State-(ViewState) Settings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Removes the incident number stored by InitView(int) so it is not passed to a later
            // lookup.
            ClearStateValue("IncidentNumber");
        }

		public override Result InitView()
		{
			Result result = Result.Success;
			
			result = OpenModalWindow(PageUrl,350,306,"Link Service Requests");

			return result;
		}
  
		public Welririx.Core.Result InitView(int nIncidentNo)
		{
			Result result = Result.Success;

			SaveStateValue("IncidentNumber", nIncidentNo);

			result = OpenModalWindow(PageUrl,350,306,"Link Service Requests");

			return result;
		}



		protected override Result InitialLoad(	)
		{
			Result result = Result.Success;

			result = base.InitialLoad();
			
			return result;
		}


		public Result OnLinkSR()
		{
			Result result = Result.Success;

			object oParentSRNbr = GetControlValue("ebLinkTo") as object;

			result = CloseModalView(oParentSRNbr);

			return result; 
		}

		public Result ClosePopupNoAction()
		{
			Result result = Result.Success;

			result = CloseModalView(false);

			return result;
		}


		public Result OpenServiceRequestLookupLite()
		{
			Result result = Result.Success;

			int? nIncidentNo = GetStateValue("IncidentNumber") as int?;
			// The number is passed only when it is stored as an int greater than 1; otherwise the
			// lookup opens without it.
			if(nIncidentNo != null && nIncidentNo.Value > 1)
			{
				int nNotTobeLinkSRNo = Converter.CastToInt(nIncidentNo);
				result = CallChildApplet("Welririx.CRM.SRLookupLiteApplet", new EventDelegate(CallBackDelegate), nNotTobeLinkSRNo);
			}
			else
			    result = CallChildApplet("Welririx.CRM.SRLookupLiteApplet", new EventDelegate(CallBackDelegate));

			return result;
		}

		public Result CallBackDelegate(params object[] info)
		{
			Result result = Result.Success;
			// If the first argument is not a GridState, or it has no selected key, ebLinkTo is
			// left unchanged and Success is still returned.
			if((info != null) && (info.Length > 0) && (info[0] is GridState))
			{
				GridState resultGridState = info[0] as GridState;

				if(resultGridState.SelectedKey!=null)
				{
					string strSelected = resultGridState.SelectedKey.ToString();
					SetControlValue("ebLinkTo",strSelected);
				}
			}
			return result;
		}
 
		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;
			
			result = OpenMessageBox("Your session has expired.");

			if(result.IsSuccess)
				result = CloseView();

			return result;
		}
	}
}
