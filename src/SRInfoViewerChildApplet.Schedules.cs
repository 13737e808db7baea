/*
 * Backs the schedule, contact and roadway-history parts of a service-request viewer applet,
 * working on components that other parts of the class keep in CompList under the IDs
 * m_ServiceRequest, m_CustomerCall, m_EmpSchedule, m_FeqSchedule, m_PeqSchedule and m_VehSchedule.
 * The four schedule collections (employee, fleet equipment, plant equipment, vehicle) are reloaded
 * by the request's number whenever the Schedules tab is shown or a scheduling dialog returns.
 * Scheduling starts in OnAddAssignSchedules or OnAddSchedules, which open a child applet whose
 * close lands in OnScheduledResourcesClosed; that method copies dates and inspector back onto the
 * request and can open a further popup. The ReturnFrom callbacks take a yes or no answer, delete
 * bookings on yes, then save the request and reload the grids. Contact details are appended as
 * HTML to the call's comments, and road assets get an extra history tab whose grid is built from
 * grouped rows.
 */
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Messaging;
using Welririx.Core.Prefs;
using Welririx.Documents;
using Welririx.ECOMM.Broker;
using Welririx.Parcels;
using Welririx.Property;
using Welririx.Resources;
using Welririx.ResourcesManager;
using Welririx.ResourcesManager.Scheduling;
using Welririx.Roadway;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Grids;
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Xml;

namespace Welririx.CRM
{
    /// <summary>
    /// SRInfoViewerChildApplet applet defined in the DIS.
    /// </summary>
    public partial class SRInfoViewerChildApplet : InfoViewerApplet
    {
        /// <summary>
        /// Yields the primary key of the address child applet, or 1 when that child is not found or
        /// reports no key; the returned Result is always Success, so callers must rely on the out
        /// value alone.
        /// </summary>
        private Result GetAddressKey(out int nAddressKey)
        {
            Result eResult = Result.Success;

            nAddressKey = 1;

            object key = GetChildDelegatePrimaryKey("Welririx.Property.AddressFullApplet");
            if (key != null)
            {
                nAddressKey = Converter.CastToInt(key);
            }

            return eResult;
        }

        /// <summary>
        /// Same pattern as GetAddressKey, reading the contact child applet; the out value falls
        /// back to 1 and the Result is always Success.
        /// </summary>
        private Result GetContactKey(out int nContactKey)
        {
            Result eResult = Result.Success;

            nContactKey = 1;

            object key = GetChildDelegatePrimaryKey("Welririx.Resources.ContactDisableCanEditApplet");
            if (key != null)
            {
                nContactKey = Converter.CastToInt(key);
            }

            return eResult;
        }

        /// <summary>
        /// Builds an HTML block from the contact's name, address and phone fields and appends it to
        /// the customer call's comments under a "Contact Information:" heading. It runs at most
        /// once per comment text, because the heading doubles as a marker. A call component missing
        /// from CompList is handled as an expired session.
        /// </summary>
        private Result AppendContactInfoToComments(IContact oContact)
        {
            Result eResult = Result.Success;

            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);
            if (oCustomerCall != null)
            {
                //Change Comments---Begin
                string strLastName = HttpUtility.HtmlEncode(oContact.Identity.LastName);
                // Every field is HTML-encoded before it is joined into markup, so characters such
                // as < or & in contact data appear as text instead of being read as tags in the
                // stored comments.
                string strFirstName = HttpUtility.HtmlEncode(oContact.Identity.FirstName);
                string strMiddleInitial = HttpUtility.HtmlEncode(oContact.Identity.MiddleName);
                string strTitle = HttpUtility.HtmlEncode(oContact.Identity.Title);
                string strAddressLine1 = HttpUtility.HtmlEncode(oContact.AddressLine1);
                string strAddressLine2 = HttpUtility.HtmlEncode(oContact.AddressLine2);
                string strCity = HttpUtility.HtmlEncode(oContact.City);
                string strState = HttpUtility.HtmlEncode(oContact.State);
                string strZip = HttpUtility.HtmlEncode(oContact.PostalCode);
                string strCountry = HttpUtility.HtmlEncode(oContact.Country);
                string strPhone = HttpUtility.HtmlEncode(oContact.DayPhone);
                string strEveningPhone = HttpUtility.HtmlEncode(oContact.EveningPhone);
                string strFax = HttpUtility.HtmlEncode(oContact.FaxNumber);
                string strPagerNum = HttpUtility.HtmlEncode(oContact.PagerNumber);
                string strPagerPIN = HttpUtility.HtmlEncode(oContact.PagerPIN);
                string strMobNum = HttpUtility.HtmlEncode(oContact.MobileNumber);
                string strEmailAddr = HttpUtility.HtmlEncode(oContact.EMailAddress);
                string strResult = "";
                String strComments = oCustomerCall.Comments;




                #region Contact Info for comments

                /*NAME*/
                if ((strTitle.Length > 0) || (strFirstName.Length > 0) || (strMiddleInitial.Length > 0) || (strLastName.Length > 0))
                {
                    // The name paragraph opens and closes (at the matching test below) only when
                    // at least one name part is present. Example: title "Dr", first "Ann", no
                    // middle, last "Lee" gives "<P>Dr Ann Lee</P> "; an empty title adds nothing,
                    // not even its trailing space.
                    strResult = "<P>" + strResult;
                }

                if (strTitle.Length > 0)
                {
                    strResult = strResult + strTitle + " ";
                }

                if (strFirstName.Length > 0)
                {
                    strResult = strResult + strFirstName;
                }

                if (strMiddleInitial.Length > 0)
                {
                    strResult = strResult + " " + strMiddleInitial;
                }

                if (strLastName.Length > 0)
                {
                    strResult = strResult + " " + strLastName;
                }
                if ((strTitle.Length > 0) || (strFirstName.Length > 0) || (strMiddleInitial.Length > 0) || (strLastName.Length > 0))
                {
                    strResult = strResult + "</P> ";
                }


                /*Address INFO*/
                if ((strAddressLine1.Length > 0) || (strAddressLine2.Length > 0) || (strCity.Length > 0) || (strState.Length > 0) || (strZip.Length > 0) || (strCountry.Length > 0))
                {
                    strResult = strResult + "<P>";
                }

                if (strAddressLine1.Length > 0)
                {
                    strResult = strResult + strAddressLine1;
                }
                if (strAddressLine2.Length > 0)
                {
                    strResult = strResult + " " + strAddressLine2;
                }
                if ((strAddressLine1.Length > 0) || (strAddressLine2.Length > 0))
                {
                    strResult = strResult + "<br>";

                }
                // When both address lines are empty no <br> is written, so the city starts the
                // paragraph; if the city is also empty the next present field starts with its
                // leading space.
                if (strCity.Length > 0)
                {
                    strResult = strResult + strCity;
                }

                if (strState.Length > 0)
                {
                    strResult = strResult + " " + strState;
                }

                if (strZip.Length > 0)
                {
                    strResult = strResult + " " + strZip;
                }

                if (strCountry.Length > 0)
                {
                    strResult = strResult + " " + strCountry;
                }
                if ((strAddressLine1.Length > 0) || (strAddressLine2.Length > 0) || (strCity.Length > 0) || (strState.Length > 0) || (strZip.Length > 0) || (strCountry.Length > 0))
                {
                    strResult = strResult + "</P> ";
                }


                /*Phone INFO*/
                if (strPhone.Length > 0)
                {
                    // Phone-type lines are not wrapped in a paragraph; each present value becomes
                    // its own labelled line ending in <br>, and empty values produce nothing.
                    strResult = strResult + "Day Phone: " + strPhone + "<br>";
                }

                if (strEveningPhone.Length > 0)
                {
                    strResult = strResult + "Evening Phone: " + strEveningPhone + "<br>";
                }

                if (strFax.Length > 0)
                {
                    strResult = strResult + "Fax: " + strFax + "<br>";
                }

                if (strPagerNum.Length > 0)
                {
                    // The pager PIN is shown only together with a pager number, as "Pager: N -
                    // P<br>"; a PIN without a number is dropped.
                    strResult = strResult + "Pager: " + strPagerNum;
                    if (strPagerPIN.Length > 0)
                    {
                        strResult = strResult + " - " + strPagerPIN;
                    }
                    strResult = strResult + "<br>";
                }

                if (strMobNum.Length > 0)
                {
                    strResult = strResult + "Mobile: " + strMobNum + "<br>";
                }

                if (strEmailAddr.Length > 0)
                {
                    strResult = strResult + "Email Address: " + strEmailAddr + "<br>";
                }

                // If the comments already contain the heading, nothing is appended, so repeated
                // calls don't duplicate the block; nothing is appended either when every contact
                // field was empty.
                int nPos = strComments.IndexOf("Contact Information:");
                if ((nPos == -1) && ((strResult.Length > 0)))
                {
                    // The empty "<P></P>" spacer separates the new block from existing text and is
                    // left out when the comments were empty.
                    if (strComments.Length > 0)
                    {
                        strComments = strComments + "<P></P><P>Contact Information:</P> " + strResult;
                    }
                    else
                    {
                        strComments = "<P>Contact Information:</P> " + strResult;
                    }
                    // The text is only assigned to the call component here; this method makes no
                    // save call.
                    oCustomerCall.Comments = strComments;
                }


                #endregion


            }
            else
            {
                // A missing call component is treated as a lost session, and the handler's result
                // becomes the method's result.
                eResult = this.HandleSessionExpiration();
            }

            return eResult;
        }


        //Get the delegates Primary Key
        protected object GetChildDelegatePrimaryKey(string strChildDelegateMoniker)
        {
            // Looks up a child visual delegate by its moniker and reads its "PrimaryKey" property;
            // returns null both when the child is absent and when it has no key, so callers can't
            // tell those cases apart.
            object result = null;
            VisualDelegate oVisualDelegate = FindChild(strChildDelegateMoniker);
            if (oVisualDelegate != null)
            {
                object key = this.GetDelegateProperty(oVisualDelegate, "PrimaryKey");
                if (key != null)
                {
                    result = key;
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the bookings matching the request's number and its current inspector into a
        /// collection made with NewComponent, not the one held in CompList, so the shared Schedules
        /// grids are unaffected; the booking count only chooses which branch sets the button image.
        /// </summary>
        private Result LoadScheduleImage()
        {
            Result results = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (oServiceRequest != null)
            {
                // Nothing is loaded when the page has no btnSchedule control, and Success is
                // returned.
                Button btnSchedExists = (Button)FindControl("btnSchedule");
                if (btnSchedExists != null)
                {
                    IEmployeeScheduleCollection colSchedules = (IEmployeeScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeScheduleCollection");
                    colSchedules.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
                    // Reads Inspector.EmployeeID directly, so the request is expected to carry an
                    // inspector object here.
                    colSchedules.Employee = oServiceRequest.Inspector.EmployeeID;
                    results = ((IReadOnlyComponent)colSchedules).Load();
                    if (colSchedules.Count > 0)
                    {
                        btnSchedExists.UpImageUrl = "WorkOrder/14x14_Schedule.png";
                    }
                    else
                    {
                        btnSchedExists.UpImageUrl = "WorkOrder/14x14_Schedule.png";
                    }
                }
            }

            return results;
        }
        #region Schedules
        /// <summary>
        /// Swap between Details and Schedules tab
        /// </summary>
        public Result SwapTab_Schedules(params object[] keys)
        {
            // The grids are loaded before FillTab so the tab is built over freshly loaded
            // collections; keys[0] is the tab identifier passed on to FillTab and must be a
            // string.
            Result results = Result.Success;
            results = results + LoadSchedulesGrids();
            results = this.FillTab(base.VContext.SourceID, (string)(keys[0]), this.PagePath + "/SRInfoViewer_Schedules.ascx");
            return results;
        }

        /// <summary>
        /// Reloads the four schedule collections held in CompList, each filtered by the request
        /// number. Collections missing from CompList are skipped, and a missing request leaves all
        /// of them untouched.
        /// </summary>
        private Result LoadSchedulesGrids()
        {
            Result result = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (oServiceRequest != null)
            {
                IEmployeeScheduleCollection empScheduleCollection = (IEmployeeScheduleCollection)CompList.GetByID(m_EmpSchedule);
                if (empScheduleCollection != null)
                {
                    empScheduleCollection.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
                    result = result + ((IReadOnlyComponent)empScheduleCollection).Load();
                }
                // Each later load runs only while the accumulated result is still successful, so
                // after a failure the remaining collections keep whatever they held before.
                if (result.IsSuccess)
                {
                    IFleetEquipmentScheduleCollection fleetScheduleCollection = (IFleetEquipmentScheduleCollection)CompList.GetByID(m_FeqSchedule);
                    if (fleetScheduleCollection != null)
                    {
                        fleetScheduleCollection.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
                        result = result + ((IReadOnlyComponent)fleetScheduleCollection).Load();
                    }
                }
                if (result.IsSuccess)
                {
                    IPlantEquipmentScheduleCollection plantScheduleCollection = (IPlantEquipmentScheduleCollection)CompList.GetByID(m_PeqSchedule);
                    if (plantScheduleCollection != null)
                    {
                        plantScheduleCollection.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
                        result = result + ((IReadOnlyComponent)plantScheduleCollection).Load();
                    }
                }
                if (result.IsSuccess)
                {
                    IVehicleScheduleCollection vehicleScheduleCollection = (IVehicleScheduleCollection)CompList.GetByID(m_VehSchedule);
                    if (vehicleScheduleCollection != null)
                    {
                        vehicleScheduleCollection.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
                        result = result + ((IReadOnlyComponent)vehicleScheduleCollection).Load();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the scheduling child applet, and OnScheduledResourcesClosed runs when it closes.
        /// The child gets the whole request object when the due-date and inspector tests pass, and
        /// only the request number otherwise.
        /// </summary>
        public Result OnAddAssignSchedules()
        {
            Result eResults = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (oServiceRequest != null)
            {
                DateTime dtDates = oServiceRequest.ScheduledStartDateTime;
                if (dtDates.ToString() != string.Empty)
                {
                    if ((oServiceRequest.ScheduledDueDateTime.ToString() != string.Empty) && (oServiceRequest.Inspector.EmployeeID != string.Empty))
                    {
                        base.CallChildApplet("Welririx.ResourcesManager.Scheduling.ScheduleRequestApplet", new EventDelegate(this.OnScheduledResourcesClosed), new object[] { oServiceRequest });
                    }
                    else
                    {
                        base.CallChildApplet("Welririx.ResourcesManager.Scheduling.ScheduleRequestApplet", new EventDelegate(this.OnScheduledResourcesClosed), new object[] { oServiceRequest.ServiceRequestNumber });
                    }
                }
                else
                {
                    base.CallChildApplet("Welririx.ResourcesManager.Scheduling.ScheduleRequestApplet", new EventDelegate(this.OnScheduledResourcesClosed), new object[] { oServiceRequest.ServiceRequestNumber });
                }
            }
            // Returns Success whatever the child applet later does; its outcome arrives only
            // through the close callback.
            return eResults;
        }

        /// <summary>
        /// Unlike OnAddAssignSchedules, this always hands the child applet just the request number.
        /// </summary>
        public Result OnAddSchedules()
        {

            Result eResults = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (oServiceRequest != null)
            {
                base.CallChildApplet("Welririx.ResourcesManager.Scheduling.ScheduleRequestApplet", new EventDelegate(this.OnScheduledResourcesClosed), new object[] { oServiceRequest.ServiceRequestNumber });
            }
            return eResults;
        }


        /// <summary>
        /// Handles the scheduling applet's return: keys[0] is the chosen start, keys[1] the chosen
        /// due time and an optional keys[2] the inspector ID. Empty dates on the request are filled
        /// in, while dates already set are never overwritten here but may trigger a confirmation
        /// popup. The grids are reloaded in every case.
        /// </summary>
        public Result OnScheduledResourcesClosed(params object[] keys)
        {
            Result eResults = Result.Success;
            // With fewer than two keys the request is left unchanged, but the grids are still
            // reloaded below.
            if (keys.Length >= 2)
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (oServiceRequest != null)
                {
                    bool bDatesUpdated = false;
                    bool bNewDates = false;
                    if (keys[0] is DateTime)
                    {
                        // A request date equal to NullDefault.DateTimeDefault counts as unset and
                        // takes the returned value, which marks the request for saving. An already
                        // set date instead raises bNewDates, so the popup check below decides what
                        // happens.
                        if (oServiceRequest.ScheduledStartDateTime == NullDefault.DateTimeDefault)
                        {
                            oServiceRequest.ScheduledStartDateTime = (DateTime)keys[0];
                            bDatesUpdated = true;
                        }
                        else
                        {
                            bNewDates = true;
                        }


                    }
                    if (keys[1] is DateTime)
                    {
                        if (oServiceRequest.ScheduledDueDateTime == NullDefault.DateTimeDefault)
                        {
                            oServiceRequest.ScheduledDueDateTime = (DateTime)keys[1];
                            bDatesUpdated = true;
                        }
                        else
                        {
                            bNewDates = true;
                        }

                    }
                    // keys[2], when passed, holds the inspector ID chosen in the scheduling applet.
                    if (keys.Length > 2 && keys[2] is string)
                    {
                        // The employee is replaced only when the ID differs from the current
                        // inspector, loads successfully and is flagged as an inspector; otherwise
                        // the inspector stays as it was, with no message.
                        IEmployee oEmp = (IEmployee)NewComponent("Welririx.Resources.Employee");
                        if (oServiceRequest.Inspector.EmployeeID != (string)keys[2])
                        {
                            oEmp.EmployeeID = (string)keys[2];
                            eResults = ((IComponent)oEmp).LoadByID();
                            if (eResults.IsSuccess && oEmp.IsInspector)
                            {
                                oServiceRequest.Inspector.EmployeeID = oEmp.EmployeeID;
                                bDatesUpdated = true;
                            }
                        }
                    }

                    // A key that is not a DateTime is replaced by the request's own date, since
                    // bNewDates may have been set by only one of them.
                    if (bNewDates == true)
                    {
                        DateTime dtStartDate = (keys[0] is DateTime) ? (DateTime)keys[0] : oServiceRequest.ScheduledStartDateTime;
                        DateTime dtEndDate = (keys[1] is DateTime) ? (DateTime)keys[1] : oServiceRequest.ScheduledDueDateTime;
                        // The popup opens only when the chosen window reaches outside the
                        // request's current one. Example: request day 5 to day 10, chosen day 3 to
                        // day 8: the start is earlier, so SRSchedulePopApplet gets the number and
                        // both dates and reports back to UpdateScheduleDates. Chosen day 6 to day
                        // 9 lies inside, so no popup opens.
                        if ((dtStartDate < oServiceRequest.ScheduledStartDateTime) || (dtEndDate > oServiceRequest.ScheduledDueDateTime))
                        {
                            base.CallChildApplet("Welririx.CRM.SRSchedulePopApplet", new EventDelegate(this.UpdateScheduleDates), new object[] { oServiceRequest.ServiceRequestNumber, dtStartDate, dtEndDate });

                        }
                    }
                    // The request is saved only when a date was filled in or the inspector
                    // replaced. This can happen in the same call that opens the popup.
                    if (bDatesUpdated == true)
                    {
                        this.UpdateServiceRequest();
                    }
                }
            }
            // The method's result is that of this reload, which replaces any earlier value such as
            // a failed employee load.
            eResults = LoadSchedulesGrids();
            base.UpdateGridStates();
            return eResults;

        }

        /// <summary>
        /// Callback for a yes or no prompt, read case-insensitively from p_parameters[0], which
        /// must exist. "NO" only saves the request. "YES" first deletes the previous inspector's
        /// bookings and saves only if that succeeds. Any other answer, including null, changes
        /// nothing before the reload.
        /// </summary>
        public Result ReturnFromEmpScheduleUpdate(params object[] p_parameters)
        {

            Result eResults = Result.Success;
            string answer = string.Empty;

            if (p_parameters[0] != null)
            {
                answer = Converter.CastToString(p_parameters[0]);
            }

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            switch (answer.ToUpper())
            {
                case "NO":
                    eResults = UpdateServiceRequest();
                    break;

                case "YES":

                    eResults = this.UpdateEmpSchedule();
                    if (eResults.IsSuccess)
                    {
                        eResults = UpdateServiceRequest();
                    }
                    break;
            }
            // The switch result is combined with the reload result through the Result + operator
            // instead of being replaced by it.
            eResults = eResults + LoadSchedulesGrids();
            base.UpdateGridStates();
            return eResults;

        }
        /// <summary>
        /// Same answer handling as ReturnFromEmpScheduleUpdate, except that "YES" removes the
        /// bookings of every resource type that fall outside the request's current date window.
        /// </summary>
        public Result ReturnFromScheduleUpdate(params object[] p_parameters)
        {

            Result eResults = Result.Success;
            string answer = string.Empty;

            if (p_parameters[0] != null)
            {
                answer = Converter.CastToString(p_parameters[0]);
            }

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            switch (answer.ToUpper())
            {
                case "NO":
                    eResults = UpdateServiceRequest();
                    break;

                case "YES":

                    eResults = this.UpdateResourcesSchedule();
                    if (eResults.IsSuccess)
                    {
                        eResults = UpdateServiceRequest();
                    }
                    break;
            }
            eResults = eResults + LoadSchedulesGrids();
            base.UpdateGridStates();
            return eResults;

        }

        /// <summary>
        /// Reloads the request by its number into a separate component to get the inspector as last
        /// stored. The in-memory request may carry a newly chosen, unsaved inspector, and this runs
        /// before UpdateServiceRequest on the "YES" path. Every employee booking of that stored
        /// inspector is then deleted.
        /// </summary>
        public Result UpdateEmpSchedule()
        {
            Result eResults = Result.Success;
            IServiceRequest ioldServiceRequest = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest");
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ioldServiceRequest.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
            // If the stored request can't be loaded, nothing is deleted and the load failure is
            // returned.
            eResults = ((IComponent)ioldServiceRequest).LoadByKey();
            if (eResults.IsSuccess)
            {
                IEmployeeScheduleCollection empScheduleCollection = (IEmployeeScheduleCollection)CompList.GetByID(m_EmpSchedule);
                if (empScheduleCollection != null)
                {
                    foreach (IEmployeeSchedule empSchedule in empScheduleCollection)
                    {
                        if (empSchedule.Employee.EmployeeID == ioldServiceRequest.Inspector.EmployeeID)
                        {
                            // A failed BeginTransaction skips that booking without stopping the
                            // loop, and its failure stays in eResults only until a later matching
                            // booking overwrites it.
                            eResults = ((IComponent)empSchedule).BeginTransaction("DeleteEmpSchedule");
                            if (eResults.IsSuccess)
                            {
                                // Each booking is deleted in its own named transaction, so one
                                // failure does not undo the others. A failed delete stops the
                                // loop and is kept in eResults; otherwise eResults keeps the
                                // outcome of the last booking handled.
                                eResults = ((IComponent)empSchedule).Delete();
                                if (eResults.IsSuccess)
                                {
                                    eResults = ((IComponent)empSchedule).CommitTransaction("DeleteEmpSchedule");
                                }
                                else
                                {
                                    ((IComponent)empSchedule).RollBackTransaction("DeleteEmpSchedule");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return eResults;

        }
        /// <summary>
        /// Deletes bookings that start before the request's scheduled start or complete after its
        /// due time, checking employee, fleet, plant and vehicle collections in that order.
        /// Example: request day 5 to day 10: a booking day 4 to day 6 is deleted, day 6 to day 9 is
        /// kept, and day 9 to day 11 is deleted.
        /// </summary>
        public Result UpdateResourcesSchedule()
        {

            Result eResults = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            IEmployeeScheduleCollection empScheduleCollection = (IEmployeeScheduleCollection)CompList.GetByID(m_EmpSchedule);
            if (empScheduleCollection != null)
            {
                foreach (IEmployeeSchedule empSchedule in empScheduleCollection)
                {
                    if ((empSchedule.ScheduledStartDateTime < oServiceRequest.ScheduledStartDateTime) || (empSchedule.ScheduledCompletionDateTime > oServiceRequest.ScheduledDueDateTime))
                    {
                        eResults = ((IComponent)empSchedule).BeginTransaction("DeleteEmpSchedule");
                        if (eResults.IsSuccess)
                        {
                            eResults = ((IComponent)empSchedule).Delete();
                            if (eResults.IsSuccess)
                            {
                                eResults = ((IComponent)empSchedule).CommitTransaction("DeleteEmpSchedule");
                            }
                            else
                            {
                                ((IComponent)empSchedule).RollBackTransaction("DeleteEmpSchedule");
                                // A failed delete is rolled back and returned at once, so later
                                // bookings and resource types are left alone, while deletes
                                // already committed stay committed.
                                return eResults;
                            }
                        }
                    }
                }
            }

            // Same window rule and stop-on-failed-delete behaviour, applied to fleet equipment
            // bookings.
            IFleetEquipmentScheduleCollection feqScheduleCollection = (IFleetEquipmentScheduleCollection)CompList.GetByID(m_FeqSchedule);
            if (feqScheduleCollection != null)
            {
                foreach (IFleetEquipmentSchedule feqSchedule in feqScheduleCollection)
                {
                    if ((feqSchedule.ScheduledStartDateTime < oServiceRequest.ScheduledStartDateTime) || (feqSchedule.ScheduledCompletionDateTime > oServiceRequest.ScheduledDueDateTime))
                    {
                        eResults = ((IComponent)feqSchedule).BeginTransaction("DeleteFeqSchedule");
                        if (eResults.IsSuccess)
                        {
                            eResults = ((IComponent)feqSchedule).Delete();
                            if (eResults.IsSuccess)
                            {
                                eResults = ((IComponent)feqSchedule).CommitTransaction("DeleteFeqSchedule");
                            }
                            else
                            {
                                ((IComponent)feqSchedule).RollBackTransaction("DeleteFeqSchedule");
                                return eResults;
                            }
                        }
                    }
                }
            }
            // Same window rule applied to plant equipment bookings.
            IPlantEquipmentScheduleCollection peqScheduleCollection = (IPlantEquipmentScheduleCollection)CompList.GetByID(m_PeqSchedule);
            if (peqScheduleCollection != null)
            {
                foreach (IPlantEquipmentSchedule peqSchedule in peqScheduleCollection)
                {
                    if ((peqSchedule.ScheduledStartDateTime < oServiceRequest.ScheduledStartDateTime) || (peqSchedule.ScheduledCompletionDateTime > oServiceRequest.ScheduledDueDateTime))
                    {
                        eResults = ((IComponent)peqSchedule).BeginTransaction("DeletePeqSchedule");
                        if (eResults.IsSuccess)
                        {
                            eResults = ((IComponent)peqSchedule).Delete();
                            if (eResults.IsSuccess)
                            {
                                eResults = ((IComponent)peqSchedule).CommitTransaction("DeletePeqSchedule");
                            }
                            else
                            {
                                ((IComponent)peqSchedule).RollBackTransaction("DeletePeqSchedule");
                                return eResults;
                            }
                        }
                    }
                }
            }
            // Same window rule applied to vehicle bookings.
            IVehicleScheduleCollection vehScheduleCollection = (IVehicleScheduleCollection)CompList.GetByID(m_VehSchedule);
            if (vehScheduleCollection != null)
            {
                foreach (IVehicleSchedule vehSchedule in vehScheduleCollection)
                {
                    if ((vehSchedule.ScheduledStartDateTime < oServiceRequest.ScheduledStartDateTime) || (vehSchedule.ScheduledCompletionDateTime > oServiceRequest.ScheduledDueDateTime))
                    {
                        eResults = ((IComponent)vehSchedule).BeginTransaction("DeleteVehSchedule");
                        if (eResults.IsSuccess)
                        {
                            eResults = ((IComponent)vehSchedule).Delete();
                            if (eResults.IsSuccess)
                            {
                                eResults = ((IComponent)vehSchedule).CommitTransaction("DeleteVehSchedule");
                            }
                            else
                            {
                                ((IComponent)vehSchedule).RollBackTransaction("DeleteVehSchedule");
                                return eResults;
                            }
                        }
                    }
                }
            }
            // Returns the outcome of the last matching booking handled, or Success when no booking
            // lay outside the window.
            return eResults;
        }
        /// <summary>
        /// This is an update command which deletes the row from the grid before calling the 
        /// database engine to delete the actual record.
        /// </summary>
        public Result OnDeleteSchedules()
        {
            Result eResults = Result.Success;
            // Only the first key in the employee grid's DeletedKeys is processed per call, and it
            // must unbox as an int. Example: keys [42, 57] delete only booking 42. With no grid
            // state or no deleted keys, Success is returned.
            GridState gridState = (GridState)GetControlValue(GetDecoratedName("gEmpSchedule"));
            if ((gridState != null) && (gridState.DeletedKeys.Count > 0))
            {
                int scheduleKey = (int)gridState.DeletedKeys[0];
                IEmployeeSchedule iEmpSchedule = (IEmployeeSchedule)NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeSchedule");
                iEmpSchedule.ScheduleKey = scheduleKey;
                // The booking is loaded fresh by its key before deleting, so a key that no longer
                // loads returns that failure and nothing is deleted.
                eResults = ((IComponent)iEmpSchedule).LoadByKey();
                if (eResults.IsSuccess)
                {
                    eResults = ((IComponent)iEmpSchedule).BeginTransaction("DeleteScheduleEmp");
                    if (eResults.IsSuccess)
                    {
                        eResults = ((IComponent)iEmpSchedule).Delete();
                        if (eResults.IsSuccess)
                        {
                            eResults = ((IComponent)iEmpSchedule).CommitTransaction("DeleteScheduleEmp");
                        }
                        else
                        {
                            ((IComponent)iEmpSchedule).RollBackTransaction("DeleteScheduleEmp");
                        }
                    }
                }
            }
            return eResults;
        }

        #endregion
        /******************************************ROADWAY TAB BEGIN****************************************/
        public Result AddRoadwayHistoryTab()
        {
            Result eResults = Result.Success;
            string strCaption = "";

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (oServiceRequest != null)
            {
                // The history tab is offered only when the request's asset has the Road asset
                // type; other requests get no extra tab and Success.
                if (oServiceRequest.Asset.AssetType.AssetType == (int)HreTreatment.AssetTypes.Road)   /// RW 
                {
                    // When the tab pane exists as a server control, the page is added to it
                    // directly. Otherwise a CmdAddTab command carrying the same ID, title, icon,
                    // moniker and method is sent to the page instead.
                    TabPane tabPane = (TabPane)FindControl(GetDecoratedName("tpSRInfoViewer"));
                    if (tabPane != null)
                    {
                        TabPage tabPage = new TabPage("tpRoadwayHistory");
                        tabPage.Icon = "WorkOrder/15x13_History.gif";
                        tabPage.Method = "Swap_RoadwayHistory";
                        // The moniker (this class's type name) and the method name
                        // "Swap_RoadwayHistory" are what the tab carries for its selection,
                        // matching the method below.
                        tabPage.Moniker = this.GetType().ToString();
                        eResults = eResults + LoadLocalString(ref strCaption, "RoadwayHistory_TabPaneTitle");
                        tabPage.Title = strCaption;
                        tabPage.AppletId = VContext.InstanceId;
                        tabPage.ID = "tpRoadwayHistory";
                        tabPane.Pages.Add(tabPage);
                    }
                    else
                    {
                        eResults = eResults + LoadLocalString(ref strCaption, "RoadwayHistory_TabPaneTitle");
                        Page.AddCommand(new CmdAddTab("tpSRInfoViewer", strCaption, "tpRoadwayHistory", "WorkOrder/15x13_History.gif", 0,
                                                            VContext.InstanceId, this.GetType().ToString(), "Swap_RoadwayHistory"));
                    }
                }
            }
            return eResults;
        }

        public Result Swap_RoadwayHistory(params object[] keys)
        {
            Result eResults = Result.Success;
            eResults = FillTab(base.VContext.SourceID, (string)keys[0], this.PagePath + "/SRInfoViewer_RoadwayHistory.ascx");

            // The user's roadway unit preference is used as a multiplier and defaults to 1.0 when
            // absent; it is matched against each configured unit's FootMultiplier to pick the
            // display unit name.
            double dDisplayMultiplier = 1.0;
            string sDisplayUomName = "";
            object prefs = CurrentUser.Preferences.Get("Welririx8", "Roadway", "RWUnitOfMeasure");
            if (prefs != null)
            {
                dDisplayMultiplier = Converter.CastToDouble(prefs);
            }

            XmlDocument oRwConfig = null;
            // Unit names come from the ROADWAY/UNITSOFMEASURE/UOM nodes in AssetManagement.config.
            // If the file fails to load or lists no units, the unit name stays empty while the
            // multiplier is still passed on.
            eResults = eResults + XmlUtils.LoadXMLDomFromFile(ServerApplication.Path + "/AssetManagement.config", ref oRwConfig);
            if (eResults.IsSuccess)
            {
                XmlNodeList unitNodeList = oRwConfig.SelectNodes("//ROADWAY/UNITSOFMEASURE/UOM");
                foreach (XmlNode unitNode in unitNodeList)
                {
                    string strUnitName = (string)unitNode.Attributes["name"].Value;
                    Welririx.Core.Configuration.LinearUnit oUom = ServerApplication.UnitsOfMeasureConfig.GetLinearUnit(strUnitName);
                    sDisplayUomName = oUom.UnitName;
                    double dMultDif = oUom.FootMultiplier - dDisplayMultiplier;
                    // Doubles are compared within plus or minus 0.000001 instead of exactly. The
                    // loop stops at the first match; if no unit matches, the name left behind is
                    // that of the last unit checked.
                    if ((dMultDif > -0.000001) && (dMultDif < 0.000001))
                        break;
                }
            }

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            ArrayList arrHistory;
            // Fills arrHistory; each ArrayList element is one row read below at indexes 0 to 4 as
            // start date, end date, asset ID, description and percent, matching the first five
            // table columns.
            eResults = eResults + RoadwayHistoryGrid(oServiceRequest, sDisplayUomName, dDisplayMultiplier, out arrHistory);

            // gcKey is a running row number starting at 1, including the blank separator rows, not
            // a database key.
            DataTable tbl = new DataTable();

            tbl.Columns.Add("gcEffective", typeof(DateTime));
            tbl.Columns.Add("gcExpire", typeof(DateTime));
            tbl.Columns.Add("gcAssetID", typeof(string));
            tbl.Columns.Add("gcDescription", typeof(string));
            tbl.Columns.Add("gcPercent", typeof(double));
            tbl.Columns.Add("gcKey", typeof(int));

            // Emits rows in groups that share a start date. Each new group is preceded by earlier
            // rows that have no end date (NullDefault), and a blank row separates groups. The
            // counter i advances once per row taken as a group member, which relies on equal start
            // dates being adjacent in arrHistory.
            int k = 1;
            int i = 0;
            int j;
            DateTime dtStart, dtEnd;
            while (i < arrHistory.Count)
            {
                j = 0;
                DateTime dtCurrStart = NullDefault.DateTimeDefault;
                foreach (object obj in arrHistory)
                {
                    if (obj is ArrayList)
                    {
                        ArrayList arrRow = (ArrayList)obj;
                        bool bUseRow = false;
                        dtStart = (DateTime)arrRow[0];
                        dtEnd = (DateTime)arrRow[1];
                        // Example: A (start s1, open), B (start s1, ended), C (start s2). First
                        // pass: A and B join group s1, C differs. Second pass: A repeats as still
                        // open, B is skipped, C starts group s2. The keys run A=1, B=2, blank=3,
                        // A=4, C=5.
                        if (j < i)
                        {
                            if (dtEnd == NullDefault.DateTimeDefault)
                                bUseRow = true;
                        }
                        else if (dtCurrStart == NullDefault.DateTimeDefault)
                        {
                            dtCurrStart = dtStart;
                            bUseRow = true;
                            i++;
                        }
                        else if (dtCurrStart == dtStart)
                        {
                            bUseRow = true;
                            i++;
                        }
                        if (bUseRow)
                        {
                            // Columns are filled by position, so the row layout and the column
                            // order above must stay in step.
                            tbl.Rows.Add(new object[] { arrRow[0], arrRow[1], arrRow[2], arrRow[3], arrRow[4], k });
                            k++;
                        }
                        j++;
                    }
                }
                if (i < arrHistory.Count)
                {
                    // The separator holds default dates, empty text and 0.0 and appears only
                    // between groups, never after the last one.
                    tbl.Rows.Add(new object[] { NullDefault.DateTimeDefault, NullDefault.DateTimeDefault, "", "", 0.0, (int)k });
                    k++;
                }
            }

            // When the page has no gdRoadwayHistory grid, the table is built but not shown and the
            // result is unaffected.
            Grid gdHistory = (Grid)FindControl("gdRoadwayHistory");
            if (gdHistory != null)
                eResults = eResults + gdHistory.AddData(tbl);
            return eResults;
        }
        /******************************************ROADWAY TAB END****************************************/

    }

}
