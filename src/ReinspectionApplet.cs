using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.CRM
{
	/// <summary>
	/// Applet used to handle reinspection functions
	/// </summary>
	///
	public class ReinspectionApplet : ChildVisualApplet
	{

		// Name of Service Request Collection component for review
		private const string m_ServiceRequest="ServiceRequest";
		/// <summary>
		/// ID under which the inspection component is stored in CompList; InitView and
		/// UpdateServiceRequest look it up by this same string.
		/// </summary>
		private const string m_ServiceRequestInspection="ServiceRequestInspection";

		/// <summary>
		/// Returns the 
		/// </summary>
		/// 
		/// <value>the URL of the aspx file</value>
		///
		/// <remarks>
		/// Uses PagePath from the AppletBase as a prefix for the path to Reinspection.aspx. 
		/// </remarks>
		///
		protected override string PageUrl 
		{
			get { return PagePath + @"/Reinspection.aspx"; }
		}

		/// <summary>
		/// Creates the service request and service request inspection components used by the applet.
		/// </summary>
		/// 
		/// <returns>An instance of a Result object indicating the status of this function</returns>
		///
		protected override Result SetDefaultValues()
        {
            Result res = Result.Success;

            res = base.SetDefaultValues();

            //-------------------------------------------
            // Create a collection of components that fill all controls
            //-------------------------------------------
            if (res.IsSuccess)
            {
                res = CompList.Clear();
            }

            // Create a comp for Service Request
            if (res.IsSuccess)
            {
                // The lookup by ID keeps an existing component instead of adding a second one
                // under the same ID; after the clear above it is always empty here.
                if (CompList.GetByID(m_ServiceRequest) == null)
                {
                    // A null from NewComponent is skipped silently, so later lookups by
                    // m_ServiceRequest can return null.
                    IServiceRequest caller = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
                    if (caller != null)
                    {
                        CompList.Add(caller, m_ServiceRequest);
                    }
                }

                if (CompList.GetByID(m_ServiceRequestInspection) == null)
                {
					IServiceRequestInspection sriComp = (IServiceRequestInspection)NewComponent("Welririx.CRM.ServiceRequestInspection", CurrentUser);
                    if (sriComp != null)
                    {
                        CompList.Add(sriComp, m_ServiceRequestInspection);
                    }
                }

            }

            return res;
        }

		/// <summary>
		/// Cleans up the applets state settings
		/// </summary>
		///
		protected override void  CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

			// These keys are the ones InitView and the reinspection page save, so clearing them
			// stops a later open from reusing the previous request number or inspector.
			ClearStateValue("InspectorID");
			ClearStateValue("CheckDataTable");
			ClearStateValue("CurrentPage");
			ClearStateValue("ServiceRequestNumber");
			ClearStateValue("CloseType");
		}

		/// <summary>
		/// Loads the service request, prepares the inspection record and opens the reinspection window.
		/// </summary>
		/// 
		/// <returns>An instance of a Result object indicating the status of this function</returns>
		///
		public override Result InitView(object objKey) 
		{
			Result res = Result.Success;

            // The current user is the default inspector; a value already held in state wins over
            // it.
            string InspectorID = ((IEmployeeBase)CurrentUser.Employee).EmployeeID;
			int ServiceRequestNumber = Converter.CastToInt(objKey);

			if (GetStateValue("InspectorID") != null)
			{
				InspectorID  = GetStateValue("InspectorID") as string;
			}
			// A request number held in state overrides objKey, so a reopened view stays on the
			// same request until state is cleaned up.
			if (GetStateValue("ServiceRequestNumber") != null)
			{
				ServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
			}


			// Saving both values back makes later postbacks see the same inspector and request.
			SaveStateValue("InspectorID", InspectorID);
			SaveStateValue("ServiceRequestNumber", ServiceRequestNumber);

			// This cast assumes SetDefaultValues added the component; if it was skipped, obsr is
			// null and the next line throws.
			IServiceRequest obsr = (IServiceRequest)(CompList.GetByID(m_ServiceRequest));
			obsr.ServiceRequestNumber = ServiceRequestNumber;
			res = obsr.LoadByKey();

			if (res.IsSuccess)
			{
				// The old inspection details are copied first, because the lines below clear them
				// on the request.
				IServiceRequestInspection obsri = (IServiceRequestInspection)(CompList.GetByID(m_ServiceRequestInspection));
				obsri.StartDateTime = obsr.StartDateTime;
				obsri.CompleteDateTime = obsr.InspectedDateTime;
				obsri.Inspector.EmployeeID = obsr.Inspector.EmployeeID;
				obsri.Responsibility.Code = obsr.Responsibility.Code;
				obsri.ServiceRequest.ServiceRequestNumber = ServiceRequestNumber;

				// DateTime(1,1,1) equals DateTime.MinValue and stands for an unset date here.
				DateTime defDate = new DateTime(1,1,1);
				obsr.StartDateTime = defDate;
				obsr.InspectedDateTime = defDate;
				// These changes stay in memory only; nothing is written until UpdateServiceRequest
				// calls Update and Add.
				obsr.Inspector.EmployeeID = null;
				obsr.WasInspected = false;

				SaveStateValue("CurrentPage", "Reinspection.aspx");
				SaveStateValue("CloseType", "Close");
				res = OpenModalWindow(PageUrl, 580, 436, "Service Request Reinspection");
			}

			return res;
		}


		/// <summary>
		/// Initial load of the applet.
		/// </summary>
		///
		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			res = base.InitialLoad ();
			if (res.IsSuccess)
			{
				// CurrentPage is null unless InitView saved it; then nothing is set up here.
				string CurrentPage = GetStateValue("CurrentPage") as string;

				if (CurrentPage != null && CurrentPage.CompareTo("Reinspection.aspx") == 0)
				{

				}

			}

			return res;
		}

        /// <summary>
        /// Opens the request type lookup window.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public Result OpenReqTypeLookupWin()
        {
            Result res = Result.Success;

            string strEstimate = "";

            // The current request type text is passed to the lookup as its starting value; an
            // empty string is used when the control has no value.
            object oRtv = GetControlValue("ebRequestTypeforReinsp");
            if (oRtv != null)
                strEstimate = oRtv.ToString();

            res = CallChildApplet(
                "Welririx.CRM.RequestTypeLookupApplet", new EventDelegate(OnSelectRequestType), strEstimate);

            return res;
        }

        /// <summary>
        /// Loads the request type selected in the lookup window.
        /// </summary>
        /// 
        /// <returns>An instance of a Result object indicating the status of this function</returns>
        ///
        public Result OnSelectRequestType(params object[] keys)
        {
            Result res = Result.Success;

            // An empty or null key list leaves the request type unchanged and returns success.
            if (keys != null && keys.Length > 0)
            {
                // Only the first key is used as the request type.
                string strKey = keys[0].ToString();
                IServiceRequest obsskc = (IServiceRequest)(CompList.GetByID(m_ServiceRequest));
                if (obsskc != null)
                {
                    obsskc.RequestType.RequestType = strKey;
                    res = obsskc.RequestType.LoadByID();
                }
            }
            return res;
        }

		/// <summary>
		/// Saves the service request and adds the inspection record.
		/// </summary>
		/// 
		/// <returns>An instance of a Result object indicating the status of this function</returns>
		///
		public Result UpdateServiceRequest()
		{
			Result res = Result.Success;

			if (ValidatePageControls())
			{
				IServiceRequest obsr = (IServiceRequest)(CompList.GetByID(m_ServiceRequest));
				IServiceRequestInspection obsri = (IServiceRequestInspection)(CompList.GetByID(m_ServiceRequestInspection));

				if (obsr != null && obsri != null)
				{
					//1) Create a new Service Request Inspection record.
					//2) Update the Service Request record. 

					res = obsr.Update();

					if (res.IsSuccess)
						res = obsri.Add();

					// The window closes only after both writes succeed.
					if (res.IsSuccess)
						res = CloseModalView(true, "Save");

				}
				else
				{
					// A missing component is taken to mean the session state is gone.
					res = HandleSessionExpiration();
				}
			}

			return res;
		}

		/////////////////////////////////////////////////////////////////
		//{Common Functions}
		/////////////////////////////////////////////////////////////////
		protected Result HandleSessionExpiration()
		{
			Result res = Result.Success;

			//display session expired message
			res = OpenMessageBox("Your session has expired.");

			if (res.IsSuccess)
			{
				res = CloseView();
			}

			return res;		
		}

	}
}
