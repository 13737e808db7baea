/*
 * Links code enforcement cases to the service request whose number is held in the applet state
 * under "ServiceRequestNumber", and shows them in a grid. The base applet loads the
 * ApplicationServiceRequest links for that number, and the override of ReloadApplicationCollection
 * here fills the "Case" collection with the case of each linked application. AddAssociatedCase
 * searches for cases at the service request's address, drops the ones already in the Case
 * collection, and opens a lookup child applet whose callback, RefreshCaseList, reloads both
 * collections and the grid. RemoveAssociatedCase takes the first key deleted in the grid, removes
 * its link record, and takes it out of both in-memory collections. SetDefaultValues must have
 * added both collections before the other methods run, since each one looks its collection up by
 * ID and quietly does nothing if it is missing.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Business.DataProviders;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.CRM.Common;
using Welririx.Property;

namespace Welririx.CRM
{
    /// <summary>
    /// Links code enforcement cases to a service request and shows the associated cases.
    /// </summary>
    public class AssociatedCasesApplet : ApplicationLinkApplet
    {
        #region Members

        //component collections
        protected const string m_CASECOL = "Case";

        //component keys in grid
        private const string m_CASE_GRID_ID = "gdCases";

        #endregion Members

        /// <summary>
        /// Is the Applet's the HTML Page's Location.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // The page is resolved under the applet's PagePath, and the base InitView opens it
                // in an 800 by 636 modal window.
                return this.PagePath + "/AssociatedCases.aspx";
            }
        }

        /// <summary>
        /// Initialize the applet's component collection
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result ret = Result.Success;
            // The base clears CompList and adds the ApplicationServiceRequest collection, so the
            // Case collection is only added after that succeeds.
            ret = base.SetDefaultValues();
            if (ret.IsSuccess)
            {
                // Setting the type to "Case" makes the base InitView title the window "Associated
                // " + "Case" + "s", that is "Associated Cases".
                this.m_sAppType = m_CASECOL;
                this.CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.CaseCollection", this.CurrentUser), AssociatedCasesApplet.m_CASECOL);
            }

            return ret;
        }

        /// <summary>
        /// Add Associated Case
        /// </summary>
        public Result AddAssociatedCase()
        {
            Result result = Result.Success;


            //Retrieve the appproperty key of the service request
            int nSevReqKey = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));

            // The pager stays null when the service request can't be loaded or its address key is
            // 1 or less, and the else branch then opens the lookup without prefilled results.
            DataTablePager pgrOccupancies;
            result = SearchCasesByAddress(out pgrOccupancies);
            if (result.IsSuccess)
            {
                if (pgrOccupancies != null)
                {
                    //Removing case where there us a lind relationship
                    ArrayList arrToRem = new ArrayList();

                    if (arrToRem != null)
                    {
                        int appCaseKey = 0;
                        // Any case already linked to this service request is in the Case
                        // collection, so matching rows are dropped from the search results.
                        foreach (DataRow row in pgrOccupancies.Rows)
                        {
                            // The case key is read from the APCASEKEY column through the user's
                            // data provider.
                            appCaseKey = this.CurrentUser.GetProvider().GetInt(row["APCASEKEY"]);
                            if (HasLinkRelationship(appCaseKey))
                            {
                                arrToRem.Add(row);
                            }
                        }
                        // Rows are collected first and removed afterwards, because removing from
                        // DataRowCollection while iterating it with foreach throws
                        // InvalidOperationException.
                        foreach (object row in arrToRem)
                        {
                            pgrOccupancies.Rows.Remove((DataRow)row);
                        }
                    }
                    // The lookup receives the service request number, two flags and the filtered
                    // pager, and calls RefreshCaseList back through the EventDelegate.
                    if (result.IsSuccess)
                    {
                        //Include option for including additional search criteria
                        result = this.CallChildApplet("Welririx.CDR.CodeEnforcement.LookupCodeEnforcementApplet", new EventDelegate(RefreshCaseList), new object[] { nSevReqKey, true, false, pgrOccupancies });
                    }
                }
                else
                {
                    //Include option for including additional search criteria
                    result = this.CallChildApplet("Welririx.CDR.CodeEnforcement.LookupCodeEnforcementApplet"
                        , new EventDelegate(RefreshCaseList), new object[] { nSevReqKey, true, false });
                }
            }

            return result;
        }

        public Result RemoveAssociatedCase()
        {
            Result result = Result.Success;

            // DeletedKeys holds the case keys the user marked for deletion in the cases grid.
            GridState grdState = GetControlValue(m_CASE_GRID_ID) as GridState;
            if (grdState != null && grdState.DeletedKeys.Count > 0)
            {
                // Uses only the first deleted key; nothing is removed when no key is marked.
                int caseKey = Converter.CastToInt(grdState.DeletedKeys[0].ToString());
                // Keys of 1 or less are not processed, and result stays Success.
                if (caseKey > 1)
                {
                    ICase cseRemove = (ICase)NewComponent("Welririx.CDR.CodeEnforcement.Case", this.CurrentUser);
                    if (cseRemove != null)
                    {
                        cseRemove.CaseKey = caseKey;
                        result = cseRemove.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            // The case is matched to its link through its application key, because
                            // links tie a service request to an application and not directly to a
                            // case.
                            int nAppKey = cseRemove.Application.ApplicationKey;
                            int nSevReqKey = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));

                            IApplicationServiceRequestCollection appServReqColl = (IApplicationServiceRequestCollection)
                                        CompList.GetByID(m_APPSERVREQCOL);
                            if (appServReqColl != null)
                            {
                                // The link must match both the service request number in state and
                                // the case's application key; every path below leaves the loop, so
                                // enumeration never goes on over a collection that has just been
                                // modified.
                                foreach (IApplicationServiceRequest appServReq in appServReqColl)
                                {
                                    IServiceRequest svrReq = (IServiceRequest)appServReq.ServiceRequest;
                                    if (svrReq.ServiceRequestNumber == nSevReqKey
                                        && appServReq.Application.ApplicationKey == nAppKey)
                                    {
                                        IApplicationServiceRequest delRecord = (IApplicationServiceRequest)NewComponent("Welririx.CDR.ApplicationServiceRequest", this.CurrentUser);
                                        if (delRecord == null)
                                        {
                                            break;
                                        }

                                        //work around since on save delete, ASR write is being done twice
                                        //this can only be called once otherwise, the app remove
                                        //function will barf on the removal of a non existent component
                                        result = delRecord.RemoveExistingLink(appServReq.ServiceRequestApplicationKey);
                                        if (!result.IsSuccess)
                                        {
                                            break;
                                        }
                                        // The link is removed in memory as well, so the grid no
                                        // longer shows it without a reload from the database.
                                        result = appServReqColl.Remove(appServReq);

                                        if (!result.IsSuccess)
                                        {
                                            break;
                                        }

                                        // The case with the deleted key is taken out of the Case
                                        // collection, which also stops HasLinkRelationship from
                                        // treating it as linked on a later add.
                                        ICaseCollection cseCollection = (ICaseCollection)CompList.GetByID(m_CASECOL);
                                        if (cseCollection != null)
                                        {
                                            foreach (ICase cseColl in cseCollection)
                                            {
                                                if (cseColl.CaseKey == caseKey)
                                                {
                                                    result = cseCollection.Remove(cseColl);
                                                    break;
                                                }
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reloads the linked collections and refreshes the case grid.
        /// </summary>
        public Result RefreshCaseList(params object[] args)
        {
            Result result = Result.Success;

            // The arguments passed by the child applet are not used; the links are reloaded first
            // because ReloadApplicationCollection builds the cases from them.
            result = ReloadApplicationServiceRequestCollection();
            if (result.IsSuccess)
            {
                result = ReloadApplicationCollection();
            }
            if (result.IsSuccess)
            {
                GridState grdState = GetControlValue(m_CASE_GRID_ID) as GridState;
                if (grdState != null)
                {
                    // The grid is refreshed only after both collections have been reloaded
                    // successfully.
                    result = grdState.Refresh(true);
                }
            }

            return result;
        }

        /// <summary>
        /// Clears the case collection and loads the case of each linked application.
        /// </summary>
        protected override Result ReloadApplicationCollection()
        {
            Result result = Result.Success;
            IApplicationServiceRequestCollection appServReqColl = (IApplicationServiceRequestCollection)
                CompList.GetByID(m_APPSERVREQCOL);
            // If either collection is missing, nothing is cleared and Success is returned.
            if (appServReqColl != null)
            {
                ICaseCollection cseCollection = (ICaseCollection)CompList.GetByID(m_CASECOL);
                if (cseCollection != null)
                {
                    result = cseCollection.Clear();
                    if (result.IsSuccess)
                    {

                        ICase cseCase;
                        DBOperativeCollection dboSearchCriteria;
                        // For each link a new Case component is loaded with a single criterion,
                        // Case.Application.ApplicationKey equal to the link's application key; for
                        // example, links to applications 10 and 12 give two loads and two adds to
                        // the collection.
                        foreach (IApplicationServiceRequest appServReq in appServReqColl)
                        {
                            //load the collection each time
                            cseCase = (ICase)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.Case", null, this.CurrentUser);
                            dboSearchCriteria = new DBOperativeCollection();
                            dboSearchCriteria.Add(
                                new IDOperativeByCommonID(
                                    "CDR.CodeEnforcement",
                                    "Case.Application.ApplicationKey",
                                    Welririx.Core.Data.ComparisonOperator.Equal,
                                    appServReq.Application.ApplicationKey)
                                );
                            // The Load result is not checked on its own; it is combined with the
                            // Add result through the Result += operator and tested once through
                            // HasFailed.
                            result = cseCase.Load(dboSearchCriteria);

                            result += cseCollection.Add(cseCase);

                            if (result.HasFailed)
                            {
                                // On the first failure the loop stops, leaving the cases added so
                                // far in the collection.
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        private Result SearchCasesByAddress(out DataTablePager dtpCases)
        {
            Result result = Result.Success;
            // The out parameter starts as null, so every path that does not reach the search
            // returns a null pager.
            dtpCases = null;
            //Retrieve the appproperty key of the service request
            int nSevReqKey = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));

            IServiceRequest sevReq = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
            if (sevReq != null)
            {
                sevReq.ServiceRequestNumber = nSevReqKey;
                result = sevReq.LoadByKey();
                // A service request that isn't found gives no search, and the Load result is
                // returned to the caller.
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    IAddress address = sevReq.Address;
                    // Addresses with a key of 1 or less are not searched.
                    if (address.AddressKey > 1)
                    {
                        ICase cse = (ICase)NewComponent("Welririx.CDR.CodeEnforcement.Case", this.CurrentUser);
                        if (cse != null)
                        {
                            // The case component fills the pager by reference with the cases at
                            // this address, which AddAssociatedCase then filters.
                            result = cse.SearchCasesByAddress(address.AddressKey, ref dtpCases);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reports whether the case key is already in the loaded Case collection, using a linear
        /// scan that stops at the first match; it returns false when the collection is missing or
        /// empty.
        /// </summary>
        private bool HasLinkRelationship(int nCaseKey)
        {
            bool ret = false;
            ICaseCollection cseCollection = (ICaseCollection)this.CompList.GetByID(m_CASECOL);
            if(cseCollection != null)
            {
                foreach( ICase cse in cseCollection )
                {
                    if( nCaseKey == cse.CaseKey )
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }
    }
}
