using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Business.DataProviders;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Property;
using Welririx.Core.Data;

namespace Welririx.CRM
{
    /// <summary>
    /// This applet is used for loading/reloading/filtering the ServiceRequestApplication collection,
    /// based on the State value of ServiceRequestNumber.
    /// </summary>
    public class ApplicationLinkApplet : ChildVisualApplet
    {
        #region member variables

        /// <summary>
        /// Key name of the service request; the applet keeps the request number in state under the
        /// literal "ServiceRequestNumber" instead.
        /// </summary>
        protected const string m_SERVREQ = "ServiceRequest";

        //component collections
        protected const string m_APPSERVREQCOL = "ApplicationServiceRequest";

        /// <summary>
        /// Set by derived applets, for example to "Case", and used to build the modal title
        /// "Associated Cases".
        /// </summary>
        protected string m_sAppType = "";

        #endregion member variables

        /// <summary>
        /// Initialize the applet's component collection
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result = base.SetDefaultValues();

            if (result.IsSuccess)
            {
                // Clears whatever the base added so the link collection is the first component;
                // derived applets add theirs after calling this.
                result = this.CompList.Clear();
            }

            if (result.IsSuccess)
            {
                this.CompList.Add(NewComponent("Welririx.CDR.ApplicationServiceRequestCollection", this.CurrentUser), ApplicationLinkApplet.m_APPSERVREQCOL);
            }

            return result;
        }

        /// <summary>
        /// Overrides the default method, used to cleanup the applet state values specific to
        /// the ApplicationLinkApplet.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Removes the request number so a later opening cannot reuse a stale key.
            base.CleanUpStateSettings();

            //reset state values that were set by this base applet
            this.ClearStateValue("ServiceRequestNumber");
        }

        /// <summary>
        /// Opens the Applet's modal window, on initialization.
        /// </summary>
        /// <param name="objKey">Key used to filter the collection</param>
        public override Result InitView(object objKey)
        {
            // objKey must be a boxed int; any other type throws an InvalidCastException on the
            // unbox below.
            Result ret = Result.Success;

            //save the id value as a state value
            SaveStateValue("ServiceRequestNumber", (int)objKey);

            //Open the modal window
            ret = OpenModalWindow(this.PageUrl, 800, 636, "Associated " + m_sAppType + "s");

            // The modal is 800 by 636 and titled from m_sAppType, so an empty type gives
            // "Associated s".
            return ret;
        }


        /// <summary>
        /// We need to reload the ApplicationLinks after every roundtrip since
        /// they are not serializable.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // The base load runs first so the component list exists before the collections are
            // reloaded.
            result = base.InitialLoad();

            if (result.IsSuccess)
            {
                result = ReloadApplicationServiceRequestCollection();
            }

            // The dependent collection is skipped when no links were found, leaving it as last
            // loaded.
            if (result.IsSuccess && !result.IsNoDataFound)
            {
                result = ReloadApplicationCollection();
            }

            return result;
        }

        /// <summary>
        /// Clears the ApplicationServiceRequest collection and reloads based on
        /// the ServiceRequest key
        /// </summary>
        /// <returns></returns>
        protected Result ReloadApplicationServiceRequestCollection()
        {
            Result result = Result.Success;
            // The collection is rebuilt from the request key on each round trip because it is not
            // serializable.
            IApplicationServiceRequestCollection appServReqColl = (IApplicationServiceRequestCollection)CompList.GetByID( ApplicationLinkApplet.m_APPSERVREQCOL);
            if (appServReqColl != null)
            {
                result = appServReqColl.Clear();
                if (result.IsSuccess)
                {
                    // Requires InitView to have stored the number; a missing state value makes
                    // this unbox throw.
                    appServReqColl.ServiceRequest = (int)this.GetStateValue("ServiceRequestNumber");
                    result = appServReqColl.Load();
                }
            }

            return result;
        }

        /// <summary>
        /// This method will clear and reload the component collection
        /// </summary>
        /// <returns></returns>
        protected virtual Result ReloadApplicationCollection()
        {
            // Default does nothing; derived applets override it to load the linked records for
            // each link.
            return Result.Success;
        }
    }
}
