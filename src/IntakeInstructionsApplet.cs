/*
 * Sets up a service request component and hands it intake instruction text passed in from outside.
 * InitView saves the passed object in state under "IntakeInstructions" and opens the page window.
 * InitialLoad later reads that state back as a string and assigns it to the request type of the
 * service request. SetDefaultValues clears the component list and creates the service request
 * component, and CleanUpStateSettings removes the saved state value.
 */
using System.ComponentModel;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Schema;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;


namespace Welririx.CRM
{
    #region applet class information
    /// <summary>
	/// Description: This class is an applet that allows CRMS to view standard instructions about the intake procedures
	/// for each request type.
	/// </summary>
	public class IntakeInstructionsApplet : Welririx.UI.Web.ChildVisualApplet
    {
	
		#endregion

		#region member variables

        /// <summary>
        /// Key under which the service request is added to and looked up in CompList.
        /// </summary>
        private const string m_ServiceRequest = "ServiceRequest";
        private const string m_Moniker_ServiceRequest = "Welririx.CRM.ServiceRequest";
		#endregion
				
		#region applet extensions

		protected override string PageUrl
		{
			get
			{
				return PagePath + "/IntakeInstructions.aspx";
			}
		}
		#region SetDefaultValues
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;

			res = base.SetDefaultValues ();

			if (res.IsSuccess)
			{
				res = CompList.Clear ();
			}

            if (res.IsSuccess &&
                CompList.GetByID(m_ServiceRequest) == null)
            {
                IServiceRequest iServiceRequest = (IServiceRequest)NewComponent(m_Moniker_ServiceRequest, CurrentUser);
                // If NewComponent returns null, nothing is added and the result stays successful,
                // so InitialLoad later skips the assignment.
                if (iServiceRequest != null)
                {
                    CompList.Add(iServiceRequest, m_ServiceRequest);
                }
            }

			return res; 
		}
		#endregion
        #region CleanUpStateSettings
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

			// Clear any state values that we had
            this.ClearStateValue("IntakeInstructions");

		}
		#endregion
				
		#region InitView
		public override Result InitView (object oIntakeInstructions)
		{
            //save the state value 
            if (oIntakeInstructions != null)
            {
                // A null argument leaves any earlier saved value in place, but the window still
                // opens at 650 by 486.
                this.SaveStateValue("IntakeInstructions", oIntakeInstructions);
            }
			return OpenWindow (PagePath + "/IntakeInstructions.aspx", 650, 486);
			
		}
		#endregion		
		#region InitialLoad
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
            result = base.InitialLoad();

			if (result.IsSuccess)
			{
                // The "as" cast gives null when the saved object is not a string, and that null is
                // then assigned to IntakeInstructions.
                string sIntakeInstructions = GetStateValue("IntakeInstructions") as string;
                IServiceRequest iServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (iServiceRequest != null)
                {
                    iServiceRequest.RequestType.IntakeInstructions = sIntakeInstructions;
                }
			}
			return result;			
		}
		#endregion
		#endregion

    }
}
