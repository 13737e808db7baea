/*
 * Applet behind a small modal wizard that lets a user create, edit, pick or remove the detail page
 * of one service request type. InitView stores the type's detail page, description and key in
 * state and preselects option 1 or 2; InitialLoad restores that choice on the radio buttons.
 * OnNext reads the chosen option and either opens a child applet, whose close handler then closes
 * this wizard with a result array, or for removal checks other types for the same page before
 * closing. Each result array carries a page name and an option code the caller can act on.
 */
using System;

using Welririx.Core;
using Welririx.CRM;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
    public class RequestTypeDetailPageWizardApplet : ChildVisualApplet
    {
        private const string m_CreatePageTitle = "Create Service Request Type Detail Page";
        private const string m_EditPageTitle = "Edit Service Request Type Detail Page";
        private const string m_DefaultPath = "CRM/";
        /// <summary>
        /// Heading of the message listing other request types that share the page; IsPageInUse
        /// appends one line for each.
        /// </summary>
        private const string m_ServiceRequestTypeFound = "Page is used by: \r\n\r\n";
        private const string m_ServiceRequestType = "Service Request Type";
        
        //control ID
        private const string CONTROL_RADIOBUTTON_REQUESTTYPEWIZARD = "rbaCreateDetailPageOption";


        /// <summary>
        /// Clears exactly the four keys InitView saves, so a reopened wizard holds no data from the
        /// last type.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            this.ClearStateValue("RadioBtnSetting");
            this.ClearStateValue("DetailPage");
            this.ClearStateValue("Description");
            this.ClearStateValue("RequestTypeKey");
        }

        protected override string PageUrl
        {
            get { return base.PagePath + "/RequestTypeDetailPageWizard.aspx"; }
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            res = base.InitialLoad();

            if (res.IsSuccess)
            {

                // Restores the option chosen in InitView: "1" when the type had no detail page,
                // "2" when it had one.
                res = SetControlValue(CONTROL_RADIOBUTTON_REQUESTTYPEWIZARD, GetStateValue("RadioBtnSetting") as string);
                
            }
            return res;
        }

        public override Result InitView(object val)
        {
            Result res = Result.Success;
            IServiceRequestType oServiceRequestType = (IServiceRequestType)val;
            string sAgencyType = oServiceRequestType.DetailPage;
            string sDescription = oServiceRequestType.RequestDescription;

            int iRadioButtonValue = 1;

            // An empty DetailPage keeps option 1 (create); any value, e.g. "CRM/Page.aspx",
            // selects option 2 (edit).
            if (sAgencyType.Length > 0)
            {
                iRadioButtonValue = 2;
            }

            SaveStateValue("RadioBtnSetting", iRadioButtonValue.ToString());
            SaveStateValue("DetailPage", sAgencyType);
            SaveStateValue("Description", sDescription);
            // The key is kept so IsPageInUse can skip the type being edited when it checks for
            // shared pages.
            SaveStateValue("RequestTypeKey", oServiceRequestType.RequestTypeKey);

            res = OpenModalWindow(PageUrl, 320, 236, "Service Request Type Details");

            return res;
        }
        
        public Result OnNext()
        {
            Result res = Result.Success;
            string sDefaultExtensionPath = m_DefaultPath;
            int iSelectedOption = Converter.CastToInt(GetControlValue(GetDecoratedName(CONTROL_RADIOBUTTON_REQUESTTYPEWIZARD)));
            string sAgencyConfiguration = GetStateValue("DetailPage") as string;
            string sDescription = GetStateValue("Description") as string;

            switch (iSelectedOption)
            {
                case 1: // This will Create new detail page
                    // The wizard stays open; DetailCreatePageClosed closes it once the child
                    // returns a name and extension.
                    res = CallChildApplet("Welririx.Core.AgencyUtils.CreateDetailPageWizard", new EventDelegate(DetailCreatePageClosed), m_CreatePageTitle, "Welririx.CRM.ServiceRequest", "Welririx.CRM.CallCentre.CallCentreDetailPageSearchApplet", sDefaultExtensionPath);
                    break;
                case 2: // This will Edit existing detail page
                    // With no stored page the edit option does nothing and returns success,
                    // leaving the wizard open.
                    if(sAgencyConfiguration.Length > 0)
                    {
                        res = CallChildApplet("Welririx.Content.Editor.PageEditorApplet", new EventDelegate(DetailEditPageClosed), false, sAgencyConfiguration, m_EditPageTitle, sDescription);
                    }
                    break;
                case 3: // This will use existing detail page
                    // SelectDetailPageClosed receives the search applet's grid state when it
                    // closes.
                    res = CallChildApplet("Welririx.CRM.CallCentre.CallCentreDetailPageSearchApplet", new EventDelegate(SelectDetailPageClosed), null);
                    break;
                case 4: // This will Remove detail page
                    if (sAgencyConfiguration.Length > 0)
                    {
                        // Layout is {page in use, option code, page to remove}; it starts as {"",
                        // 1, ""}.
                        object[] objParams = new object[3] { "", 1, "" };
                        bool bIsPageInUse = false;

                        res = IsPageInUse(sAgencyConfiguration, out bIsPageInUse);

                        if (res.IsSuccess)
                        {

                            if (bIsPageInUse == false)
                            {
                                // Not shared by any other type: code 4 with the page in slot 2
                                // asks the caller to remove it.
                                objParams[1] = 4;
                                objParams[2] = sAgencyConfiguration;
                            }
                            else
                            {
                                // Shared: code stays 1 and the page goes in slot 0 instead, after
                                // IsPageInUse has shown the list of users.
                                objParams[0] = sAgencyConfiguration;
                            }

                            res = CloseModalView(objParams);
                        }
                    }
                    break;
                default:
                    break;
            }

            return res;
        }

        public Result DetailEditPageClosed(params object[] val)
        {
            Result res = Result.Success;

            // Edits change the page itself, not its name, so the wizard closes with no result
            // array.
            res = CloseModalView();

            return res;
        }

        public Result SelectDetailPageClosed(params object[] val)
        {
            Result res = Result.Success;
            object[] objParams = new object[2] { "", 3 };

            if (val.Length > 0)
            {
                GridState gridstate = (GridState)val[0];

                // Takes column 1 of the first selected row as the page name and closes with code
                // 3; if val is empty the wizard stays open.
                objParams[0] = (string)gridstate.SelectedRows[0].Cells[1].Value;

                res = CloseModalView(objParams);
            }

            return res;
        }

        public Result DetailCreatePageClosed(params object[] val)
        {
            Result res = Result.Success;
            object[] objParams = new object[2] { "", 1 };

            if (val.Length > 0)
            {
                if (val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
                {
                    // Joins the name and extension with a dot, e.g. "CRM/Form" and "aspx" give
                    // "CRM/Form.aspx"; both parts must be non-empty or the wizard stays open.
                    objParams[0] = val[0].ToString() + "." + val[1].ToString();
                
                    res = CloseModalView(objParams);
                }
            }

            return res;
        }

        private Result IsPageInUse(string sPage, out bool bReturn)
        {
            Result res = Result.Success;
            bReturn = false;
            string sMessage = "";
            // Reads the key saved by InitView so the current type does not count as a user of its
            // own page.
            int iRequestTypeKey = Converter.CastToInt(GetStateValue("RequestTypeKey"));

            // 1. Check Service Request Type for the Page usage.
            IServiceRequestTypeCollection oServiceRequestTypeCollection = (IServiceRequestTypeCollection)NewComponent("Welririx.CRM.ServiceRequestTypeCollection", this.CurrentUser);

            if (oServiceRequestTypeCollection != null)
            {
                res = oServiceRequestTypeCollection.Load();
            }

            if (res.IsSuccess)
            {
                sMessage = m_ServiceRequestTypeFound;

                // Every loaded type with the same DetailPage and a different key sets the flag and
                // adds one line naming it.
                foreach(IServiceRequestType oServiceRequestType in oServiceRequestTypeCollection)
                { 
                    if (oServiceRequestType.DetailPage == sPage && oServiceRequestType.RequestTypeKey != iRequestTypeKey)
                    {
                        sMessage += "Service Request Type:\t" + oServiceRequestType.RequestType + "\r\n";
                        bReturn = true;
                    }
                }
            }

            if (bReturn)
            {
                // The message box is shown only when the page is shared; its result then becomes
                // this method's result.
                res = OpenMessageBox(sMessage);
            }

            return res;
        }

        protected Result HandleSessionExpiration()
        {
            Result res = Result.Success;

            // The view closes only if the message box opened successfully.
            res = OpenMessageBox("Your session has expired.");

            if (res.IsSuccess)
            {
                res = CloseView();
            }

            return res;
        }
    }
}
