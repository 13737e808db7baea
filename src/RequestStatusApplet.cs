using System;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.LocalizableStrings;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CRM
{
	/// <summary>
	/// Applet to handle selection of an service request status category.
	/// </summary>
	///
	/// <remarks>None</remarks>
	///
	public class RequestStatusApplet : ChildVisualApplet
	{
        /// <summary>
        /// Basic Constructor
        /// </summary>
        public RequestStatusApplet() : base()
        {
        }

        /// <summary>
        /// Returns the 
        /// </summary>
        /// 
        /// <value>the URL of the aspx file</value>
        ///
        /// <remarks>
        /// Uses the PagePath from the AppletBase as a prefix for the path to RequestStatusPopup.aspx. 
        /// </remarks>
        ///
        protected override string PageUrl { get { return PagePath + @"/RequestStatusPopup.aspx"; } }

        ///////////////////////////////////////////////////////////////////////
        // {Public Functions}
        ///////////////////////////////////////////////////////////////////////


		/// <summary>
		/// Creates the status collection and status components used by the applet.
		/// </summary>
		/// 
		/// <returns>An instance of a Result object indicating the status of this function</returns>
		///
		protected override Result SetDefaultValues()
        {
            Result res = base.SetDefaultValues();

			if (res.IsSuccess)
			{
                // Both components are added without an existing-ID check, unlike
                // ReinspectionApplet.
                IServiceRequestQueryOptionsCollection rsqocQueryStatuses = 
                    (IServiceRequestQueryOptionsCollection)NewComponent("Welririx.CRM.ServiceRequestQueryOptionsCollection");

                CompList.Add(rsqocQueryStatuses, "RequestStatuses");

                IServiceRequestQueryOptions rsoQueryStatus = 
                    (IServiceRequestQueryOptions)NewComponent("Welririx.CRM.ServiceRequestQueryOptions");

                CompList.Add(rsoQueryStatus, "RequestStatus");

            }

			return res;
		}

        /// <summary>
        /// Loads the statuses and opens the status window.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public override Result InitView() 
        {
			IServiceRequestQueryOptionsCollection rsqocQueryStatuses = 
			(IServiceRequestQueryOptionsCollection)CompList.GetByID("RequestStatuses");

			if (rsqocQueryStatuses != null)
			{
				// The Load result is ignored; the window opens even if loading failed.
				rsqocQueryStatuses.Load();
			}

			string sTitle = "StatusTitle";
			// The key string is passed in as the default, so the key itself shows as the title
			// when no localised text is found.
			LoadLocalString(ref sTitle, sTitle);

            return OpenModalWindow(PageUrl, 386, 386, sTitle);
		}

        
        /// <summary>
        /// Returns the selected status to the calling applet.
        /// </summary>
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        public Result SelectRecord()
        {
            Result res = Result.Success;

            GridState gsStatus = (GridState)GetControlValue("gRequestStatus");

            if (gsStatus != null)
            {
                int iServiceRequestOptionsKey = Converter.CastToInt(gsStatus.SelectedKey);

                // Keys of 1 or less are treated as no real selection, and the view stays open.
                if (iServiceRequestOptionsKey>1)
                {
                    CloseModalView(iServiceRequestOptionsKey);
                }
            }

            return res;
        }

        /// <summary>
        /// Opens the settings window for a new status.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public Result OnAddNewStatus()
        {
            Result res = Result.Success;

            IServiceRequestQueryOptions rsoQueryStatus =
                (IServiceRequestQueryOptions)CompList.GetByID("RequestStatus");

            if (rsoQueryStatus != null)
            {
                // Clearing first keeps fields from an earlier edit out of the new record; a key
                // left at 1 or less makes SaveRequestStatus add rather than update.
                rsoQueryStatus.Clear();

                string sTitle = "StatusTitle";
                LoadLocalString(ref sTitle, sTitle);
                
                OpenModalWindow(PagePath + "/RequestStatusSettings.aspx", 400, 336, sTitle);
            }

            return res;
        }

        /// <summary>
        /// Loads an existing status and opens the settings window.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public Result OnUpdateStatus(int StatusKey)
        {
            Result res = Result.Success;

            IServiceRequestQueryOptions rsoQueryStatus =
                (IServiceRequestQueryOptions)CompList.GetByID("RequestStatus");

            if (rsoQueryStatus != null)
            {
                rsoQueryStatus.Clear();

                rsoQueryStatus.ServiceRequestOptionsKey = StatusKey;
                // The load result is ignored, so a missing key opens the settings window with
                // cleared fields.
                rsoQueryStatus.LoadByKey();

                string sTitle = "StatusTitle";
                LoadLocalString(ref sTitle, sTitle);

                OpenModalWindow(PagePath + "/RequestStatusSettings.aspx", 400, 336, sTitle);
            }

            return res;
        }

        /// <summary>
        /// Saves the status, refusing a name that is already in use.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public Result SaveRequestStatus()
        {
            Result res = Result.Success;
            bool bSave = true;

            IServiceRequestQueryOptions rsoQueryStatus =
                (IServiceRequestQueryOptions)CompList.GetByID("RequestStatus");

            if (rsoQueryStatus != null)
            {

                // A key above 1 means an existing status, which is updated; otherwise a new one is
                // added.
                if (rsoQueryStatus.ServiceRequestOptionsKey>1)
                {
                    IServiceRequestQueryOptions rsoQueryStatusCheck =
                        (IServiceRequestQueryOptions)NewComponent("Welririx.CRM.ServiceRequestQueryOptions");

                    if (rsoQueryStatusCheck != null)
                    {
                        rsoQueryStatusCheck.OptionsName = rsoQueryStatus.OptionsName;
                        // The name is looked up on a separate component so the edited record is
                        // not overwritten.
                        res = rsoQueryStatusCheck.LoadByID();

                        // Finding the same name on the record being edited is allowed, so renaming
                        // to the current name saves.
                        if(!res.IsNoDataFound && 
                            rsoQueryStatusCheck.ServiceRequestOptionsKey != rsoQueryStatus.ServiceRequestOptionsKey)
                        {
                            string sValMsg = "DuplicateStatus";
                            LoadLocalString(ref sValMsg, sValMsg);

                            SetValidationMessage("ebRequestStatus", sValMsg);
                            bSave = false;
                        }
                    }

                    if(bSave)
                    {
                        res = rsoQueryStatus.Update();
                    }
                }
                else
                {
                    IServiceRequestQueryOptions rsoQueryStatusCheck =
                        (IServiceRequestQueryOptions)NewComponent("Welririx.CRM.ServiceRequestQueryOptions");

                    if (rsoQueryStatusCheck != null)
                    {
                        rsoQueryStatusCheck.OptionsName = rsoQueryStatus.OptionsName;
                        res = rsoQueryStatusCheck.LoadByID();

                        // For a new status, any match on the name is a duplicate.
                        if(!res.IsNoDataFound)
                        {
                            string sValMsg = "DuplicateStatus";
                            LoadLocalString(ref sValMsg, sValMsg);

                            SetValidationMessage("ebRequestStatus", sValMsg);
                            bSave = false;
                        }
                    }

                    if (bSave)
                    {
                        res = rsoQueryStatus.Add();
                    }
                }

                // The close message names ReloadStatusGrid, so the caller can refresh the grid.
                if (bSave && res.IsSuccess)
                {
                    CloseModalView("ReloadStatusGrid");
                }			
            }

            return res;
        }

        /// <summary>
        /// Reloads the statuses and refreshes the grid.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public Result ReloadStatusGrid(params object[] keys)
        {
            Result res = Result.Success;

			IServiceRequestQueryOptionsCollection rsqocQueryStatuses = 
                (IServiceRequestQueryOptionsCollection)CompList.GetByID("RequestStatuses");

			if (rsqocQueryStatuses != null)
			{
				rsqocQueryStatuses.Load();

				// The grid is refreshed only after the collection reloads, so it shows the newly
				// saved status.
				UpdateGridStates();
			}
            return res;
        }

	}
}
