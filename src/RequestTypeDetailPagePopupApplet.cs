/*
 * Applet behind a modal popup that lists service request types together with their detail pages
 * and hands the chosen one back to the caller. SetDefaultValues registers a ServiceRequestType
 * component under the id "ServiceRequestType"; InitView(key) writes the request type key into it
 * and opens the window, and InitialLoad reads the same component back to query and fill the
 * "DetailTypeGrid" grid. OnSelect closes the popup with the selected page split into two parts
 * plus the selected key. A component that cannot be found is treated as an expired session.
 */
using System;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.CRM;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
    public class RequestTypeDetailPagePopupApplet : ChildVisualApplet
    {
        /// <summary>
        /// Shared by both InitView overloads as the window title; m_DetailType is both the
        /// component id in CompList and the table name used in the query.
        /// </summary>
        private const string m_PopupTitle = "Service Request Type Detail Pages";
        private const string m_DetailType = "ServiceRequestType";

        protected override string PageUrl
        {
            get { return base.PagePath + "/RequestTypeDetailPagePopup.aspx"; }
        }

        protected bool RestrictResults
        {
            // The null check comes first because a value never saved would fail the unboxing cast;
            // an unset flag reads as false.
            get { return GetStateValue("RestrictResults") != null && (bool)this.GetStateValue("RestrictResults"); }
            set { this.SaveStateValue("RestrictResults", value); }
        }

        protected override Result SetDefaultValues()
        {
            Result res = base.SetDefaultValues();

            if (res.IsSuccess)
            {
                // Must run before InitView(key) or InitialLoad, which both fetch the component by
                // this id and treat a missing one as an expired session.
                this.CompList.Add("Welririx.CRM.ServiceRequestType", m_DetailType);
            }

            return res;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // Removes the flag so a later use of the applet starts unrestricted.
            this.ClearStateValue("RestrictResults");
        }

        public override Result InitView()
        {
            Result res = Result.Success;

            // Opens the window without setting a key, so InitialLoad queries with whatever key the
            // component already holds.
            res = OpenModalWindow(PageUrl, 625, 296, m_PopupTitle);

            return res;
        }

        public override Result InitView(object key)
        {
            Result res = Result.Success;

            IServiceRequestType comp = (IServiceRequestType)CompList.GetByID(m_DetailType);
            if(comp != null)
            {
                ((IServiceRequestTypeBase)comp).RequestTypeKey = Converter.CastToInt(key);
                res = OpenModalWindow(PageUrl, 625, 296, m_PopupTitle);
            }
            else
            {
                // Without the registered component there is no key to carry, so the user gets the
                // expiry message and the view closes.
                res = HandleSessionExpiration();
            }

            return res;
        }

        public Result InitView(object key, bool restrictResults)
        {
            // Saved in state before delegating so it outlives the request that opens the window.
            RestrictResults = restrictResults;
            return InitView(key);
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            res = base.InitialLoad();

            if (res.IsSuccess)
            {
                IServiceRequestType request = (IServiceRequestType)CompList.GetByID(m_DetailType);

                if (request != null)
                {
                    res = LoadRequestType(request);
                }
                else
                {
                    res = HandleSessionExpiration();
                }
            }

            return res;
        }

        public Result OnSelect()
        {
            Result res = Result.Success;
            // Default result: empty page name, empty extension and key 1, returned as is when no
            // row is selected.
            object[] oParam = new object[] { "", "", 1 };
            GridState gdState = GetControlValue("DetailTypeGrid") as GridState;

            if(gdState.SelectedRows.Count > 0)
            {
                string sDetailPage = gdState.SelectedRows[0].Cells["ServiceRequestType.DetailPage"].Value.ToString();
                if(sDetailPage.Length > 0)
                {
                    // Splits at the last dot, so "A.B.C" gives "A.B" in slot 0 and "C" in slot 1;
                    // DetailCreatePageClosed in the wizard joins the two parts with a dot in the
                    // same way.
                    oParam[0] = sDetailPage.Substring(0, sDetailPage.LastIndexOf("."));
                    oParam[1] = sDetailPage.Substring(sDetailPage.LastIndexOf(".") + 1);
                }

                // Replaces the default 1 with the key of the selected row.
                oParam[2] = gdState.SelectedKey;
            }

            // Closes even when nothing was chosen, handing back the defaults.
            res = CloseModalView(oParam);

            return res;
        }

        private Result LoadRequestType(IServiceRequestType oServiceRequestType)
        {
            Result res = Result.Success;
            string sTableAlias = "CRM";
            string sTableName = m_DetailType;

            SqlBuilder builder = new SqlBuilder(oServiceRequestType.UserInfo.UsersDefaultProvider);
            builder.InitializeQuery();

            DBOperativeCollection opCollection = new DBOperativeCollection();
            // A key above 1 shows just that request type; a key of 0 or 1 lists every type that
            // has a detail page.
            if (oServiceRequestType.RequestTypeKey > 1)
            {
                opCollection.Add(new IDOperativeByCommonID(sTableAlias, sTableName + ".RequestTypeKey", ComparisonOperator.IsEqualTo
                     , oServiceRequestType.RequestTypeKey));
            }
            else
            {
                // On MySql an extra operative also drops rows whose DetailPage is an empty string.
                if (CurrentUser.GetProvider().PlatformVendor == Welririx.Core.Data.PlatformVendor.MySql)
                    opCollection.Add(new IDOperativeByCommonID(sTableAlias, sTableName + ".DetailPage", ComparisonOperator.IsNotEqualTo, ""));
                // Passed as the string "null" with the IsNot operator.
                opCollection.Add(new IDOperativeByCommonID(sTableAlias, sTableName + ".DetailPage", ComparisonOperator.IsNot, "null"));
            }
            if (opCollection.Count > 0)
            { builder.SetAllWhereOperatives(opCollection); }

            builder.AddTableToQuery(sTableAlias, sTableName);
            builder.AddSelectColumn(sTableAlias, sTableName + ".RequestTypeKey");
            builder.AddSelectColumn(sTableAlias, sTableName + ".RequestDescription");
            builder.AddSelectColumn(sTableAlias, sTableName + ".DetailPage");

            // Rows come back sorted by RequestDescription.
            builder.AddOrderBy(sTableAlias, sTableName + ".RequestDescription");

            Welririx.Core.Data.Paging.DataSetPager pager;
            res = builder.ExecuteSql(out pager);

            if(res.IsSuccess)
            {
                // Grid state is used when present; otherwise the data goes straight into the Grid
                // control found by the same ID.
                GridState gdState = GetControlValue("DetailTypeGrid") as GridState;

                if(pager.Tables.Count > 0)
                {
                    Welririx.Core.Data.Paging.DataTablePager tablePager = pager.Tables[0];
                    if (gdState != null)
                    {
                        gdState.AddData(tablePager);
                    }
                    else if(gdState == null)
                    {
                        // If neither the state nor the control exists, the rows are dropped and
                        // the result stays successful.
                        Grid grdDetail = FindControl("DetailTypeGrid") as Grid;

                        if(grdDetail != null)
                        {
                            grdDetail.AddData(tablePager);
                        }
                    }
                }
            }

            return res;
        }

        protected Result HandleSessionExpiration()
        {
            Result res = Result.Success;

            // The view is closed only if the message box opened successfully; otherwise that
            // failure is returned.
            res = OpenMessageBox("Your session has expired.");

            if (res.IsSuccess)
            {
                res = CloseView();
            }

            return res;
        }
    }
}
