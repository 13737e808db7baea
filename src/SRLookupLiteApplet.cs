/*
 * Runs a service request search and, when opened for an incident, links each selected service
 * request to that incident before closing the modal lookup. Both InitView overloads register a
 * CustomerCall component and load the lookup control. The keyed overload also stores an incident
 * number in state. SelectRecord later reads that number to decide whether to create links, and
 * CleanUpStateSettings removes it. Controls are found by matching the end of each posted key in
 * the view context. The request type field can be filled from a child lookup applet, whose
 * callback writes the chosen value back to that field.
 */
namespace Welririx.CRM 
{
	using System;
	using System.Collections;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Entity;
	using Welririx.Incident;
	using Welririx.Partner;
	using Welririx.Party;
	using Welririx.UI.Web;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web.Events;
	using Welririx.UI.Web.Controls;
	using Welririx.Search;

	//===========================================================
	public class SRLookupLiteApplet : SearchApplet
	{
		/// <summary>
		/// Key under which both InitView overloads register the CustomerCall component in CompList.
		/// </summary>
		private const string m_CUSTCALL = "CustomerCall";
        //----------------------------------------------------------------
		public override Result InitView()
        {
            ICustomerCall comp = null;
        
            comp = (ICustomerCall)this.NewComponent("Welririx.CRM.CustomerCall", this.CurrentUser);
            if (comp != null)
            {
                this.CompList.Add(comp, m_CUSTCALL);
            }
            return base.InitView(true, false, PagePath + "/ServiceRequestLookupLite.ascx");
        }
		//----------------------------------------------------------------
		public Result InitView(int iIncidentKey)
		{
			ICustomerCall customerCall = null;

			customerCall = (ICustomerCall)this.NewComponent("Welririx.CRM.CustomerCall", this.CurrentUser);
			if (customerCall != null) 
			{
				this.CompList.Add(customerCall, m_CUSTCALL);
			}

			// SelectRecord reads this on a later request to know which incident to link the
			// selections to; without it, SelectRecord only closes the view.
			this.SaveStateValue("IncidentNumber", iIncidentKey);
			return base.InitView(true, false, PagePath + "/ServiceRequestLookupLite.ascx");
		}
        //----------------------------------------------------------------
        public override Result SelectRecord()
        {
            Result rErr = Result.Success;
		    string ctlName = "";
			// The search grid is the first posted control whose key ends in _gdSearch; if none
			// matches, ctlName stays empty.
			foreach (DictionaryEntry dict in this.VContext.ControlValues)
			{
				if ( dict.Key.ToString().EndsWith("_gdSearch") == true ) 
				{
					ctlName = dict.Key.ToString();
					break;
				}
			}

            // Gridstate contains all the information about user selections

            GridState state = GetControlValue(ctlName) as GridState;

            // A non-null value means the lookup was opened through InitView(int), so each selected
            // row becomes an incident to service request link.
            object objIncKey = this.GetStateValue("IncidentNumber");
            if ( objIncKey != null )
            {
                int iIncidentKey = (int)objIncKey;

                //-------------------------
                // Add Incident SR Link
                //-------------------------
				Hashtable hlist = state.GetSelectedList();
				// The keys are copied into a list before iterating, and each key is a service
				// request number.
				ArrayList alKeyList = new ArrayList(hlist.Keys);
				IServiceRequest srComp; 
				IIncidentServiceRequest incidentSRComp;

                foreach (int key in alKeyList)
                {
                    srComp = (IServiceRequest)this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
                    srComp.ServiceRequestNumber = key;
                    rErr = srComp.LoadByKey();
                    // A link is attempted only when the service request loads and actually has
                    // data; a NoDataFound result skips that key.
                    if (rErr.IsSuccess && rErr.Code != Result.NoDataFound.Code)
                    {
                        incidentSRComp = (IIncidentServiceRequest)this.NewComponent("Welririx.CRM.IncidentServiceRequest", this.CurrentUser);
                        // Requests already linked to the incident are skipped, so reselecting them
                        // adds no duplicate link.
                        if ((incidentSRComp != null) && (!(incidentSRComp.LinkExists(iIncidentKey, key))))
                        {
                            incidentSRComp.Incident.IncidentKey = iIncidentKey;
                            incidentSRComp.ServiceRequest.ServiceRequestNumber = key;
                            // Each link is added in its own named transaction, committed when Add
                            // succeeds and rolled back otherwise, so links made for earlier keys
                            // stay in place if a later one fails.
                            rErr = incidentSRComp.BeginTransaction("AddIncSRLink");
                            if (rErr.IsSuccess)
                            {
                                rErr = rErr + incidentSRComp.Add();
                                if (rErr.IsSuccess)
                                {
                                    incidentSRComp.CommitTransaction("AddIncSRLink");
                                }
                                else
                                {
                                    incidentSRComp.RollBackTransaction("AddIncSRLink");
                                }
                            }
                        }
                    }

                    // The first failure, from loading or from adding a link, stops processing of
                    // the remaining keys.
                    if (! rErr.IsSuccess)
                    {
                        break;
                    }
                
                }
            }

            // With at least one selected row the modal view closes and returns the grid state;
            // otherwise a localized prompt is shown and the view stays open.
            if (state.SelectedRows.Count > 0) 
            {
                Result rClose = CloseModalView(state);
                // A linking error takes precedence over the close result, so the caller sees the
                // first failure.
                if (rErr.IsSuccess)
                {
                    rErr = rClose;
                }
            }
            else
            {
                string msg = "SelectRecord";
                LoadLocalString(ref msg, msg);
                OpenMessageBox(msg);
            }
            return rErr;
        }

        protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
			// Removing the incident number keeps a later plain lookup from linking to a stale
			// incident.
			this.ClearStateValue("IncidentNumber");
		}

        //------------------------------------------------------------------
		public Result OpenReqTypeLookupWin()
		{
			Result rErr = Result.Success;

			string rt = "";
			// Reads the current request type text so the child lookup can start from it.
			string ctlName = this.GetControlName("ebRequestType"); 
			object obj = this.GetControlValue(ctlName);
			if ( obj != null ) 
				rt = obj.ToString();

			// OnSelectRequestType is the callback the child applet raises with the chosen keys.
			rErr = this.CallChildApplet("Welririx.CRM.RequestTypeLookupApplet", new EventDelegate(this.OnSelectRequestType), rt);
			return rErr;
		}
        //----------------------------------------------------------
		public Result OnSelectRequestType(params object [] keys)
		{
			Result rErr = Result.Success;

			// Only the first key is used, trimmed; a null or empty key list leaves the field
			// unchanged and returns success.
			if ( keys != null && keys.Length > 0 )
			{
				string rt = keys[0].ToString().Trim();

				string ctlName = GetControlName("ebRequestType");
				rErr = this.SetControlValue(ctlName, rt);
			}

			return rErr;
		}
        //--------------------------------------------------
        private string GetControlName(string sName)
        {
            // Returns the first posted key ending in sName, or an empty string when none matches.
            string ctlName = "";
            System.Collections.IDictionaryEnumerator it = this.VContext.ControlValues.GetEnumerator();
            if ( it != null )
            {
                while ( it.MoveNext() )
                {
                    if ( it.Key.ToString().EndsWith(sName) == true ) 
                    {
                        ctlName = it.Key.ToString();
                        break;
                    }
                }
            }
            return ctlName;
        }
	}
} 
//===========================================================
