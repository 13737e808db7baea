/*
 * Loads and refreshes the tabs of a service request viewer: the request, its primary caller, the
 * other callers, linked requests, inspections, account fields and costs. Most loaders fetch a
 * shared component from CompList by its ID field, clear it, point it at the ServiceRequestNumber
 * kept in applet state and reload it. When the component is missing they return
 * HandleSessionExpiration instead. The Load methods write to controls found with FindControl,
 * while the Reload methods find controls by name suffix in VContext.ControlValues and set values
 * or refresh GridState through them. The public methods handle actions such as linking a request,
 * opening an account or filling the cost tab.
 */
using System; 
using System.Collections; 
using System.Data; 
using Welririx.UI.Web; 
using Welririx.UI.Web.Controls; 
using Welririx.Core.Data; 
using Welririx.Core.Data.Paging; 
using Welririx.Core.Business; 
using Welririx.Core;
using Welririx.Property;
using Welririx.Billing;

namespace Welririx.CRM 
{ 
	/// <summary> 
	/// Contains events and methods.
	/// Inherits from the Welririx.UI.Web.InfoViewerApplet class
	/// </summary>
	public partial class SRInfoViewerChildApplet : Welririx.UI.Web.InfoViewerApplet
	{
        #region SR tab event
        /// <summary>
		/// Save selected ServiceRequest as a linked ServiceRequest, 
		/// Invoked by &lt;cmd type="CallAppletMethod" DelegateID="Page" MethodName="SaveLinkedServiceRequest" /&gt;
		/// </summary>
		/// <param name="objParams">The number of the selected ServiceRequest</param>
		/// <returns>true if success, false otherwise</returns>
		public Result SaveLinkedServiceRequest(params object[] objParams)
		{
			Result result = Result.Success;

			// An empty argument list is not an error: nothing is linked and Success is returned.
			if (objParams.Length > 0)
			{
				int nServiceRequestNumber = Converter.CastToInt(objParams[0]);

				// A separate component is used so the shared ServiceRequest in CompList is not
				// overwritten while checking that the chosen number exists.
				IServiceRequest oLinkedSR = (IServiceRequest) this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				if (oLinkedSR != null)
				{
					oLinkedSR.ServiceRequestNumber = nServiceRequestNumber;
					result = oLinkedSR.LoadByKey();

					// Linking runs only when the chosen request was found; a NoDataFound result is
					// returned to the caller unchanged.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						int nCurrentServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));

						string sMessage = "";
						// LinkServiceRequest takes a list, so the single chosen number is wrapped
						// in a one-item ArrayList and linked to the request currently shown in
						// state.
						System.Collections.ArrayList aryServiceRequest = new System.Collections.ArrayList();
						aryServiceRequest.Add(nServiceRequestNumber);

						result = oLinkedSR.LinkServiceRequest(aryServiceRequest, nCurrentServiceRequestNumber, ref sMessage);
						// Any message returned by the link call is shown to the user, and its
						// result is combined with the link result.
						if (sMessage != "")
						{
							result += OpenMessageBox(sMessage);
						}

						// The linked grid is reloaded only on a clean success; a message, even
						// with a successful link, leaves the grid as it was.
						if (result.IsSuccess && sMessage == "")
						{
							result = LoadLinkedServiceRequestsToGrid();
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// check has access to add new association, based on user rights. at least one of the following rights is true:
		///   Has Add Inspection event right
		///   Has Add Work Order Action right
		///   Has Add Service (Case) right
		///   Has Add One-Off Charge right
		///   Has  Add Incident
		/// true: has right
		/// false: has no right
		/// </summary>
		/// <returns></returns>
		private bool HasAccessAddAssociation()
		{
			// True as soon as the user holds any one of the five add rights; false only when all
			// five checks fail.
			if (HasRight(m_AddNewWO) ||
				HasRight(m_AddNewCase) ||
				HasRight(m_AddNewAssetInsp) ||
				HasRight(m_AddNewOneOffCharge) ||
				HasRight(m_AddNewIncident))
			{
				return true;
			}
			return false;
		}
		#endregion

		#region SR tab private method
		/// <summary>
		/// Assigns a value to an ServiceRequest component
		/// </summary>
		/// <returns></returns>
		private Result LoadServiceRequest()
		{
			Result result = Result.Success;
			IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
			if (oServiceRequest != null)
			{
				// Clearing first keeps data from an earlier request from surviving into this load.
				result = oServiceRequest.Clear();

				if (result.IsSuccess)
				{
					oServiceRequest.ServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					result = oServiceRequest.LoadByKey();
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		/// <summary>
		/// Assigns a value to an CustomerCall component
		/// </summary>
		/// <returns></returns>
		private Result LoadCustomerCall()
		{
			Result result = Result.Success;
			ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);
			if (oCustomerCall != null)
			{
				// The call component is cleared before the search, so if no primary caller exists
				// it stays empty and the result stays Success.
				result = oCustomerCall.Clear();
				if (result.IsSuccess)
				{
					IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
					if(oServiceRequest != null)
					{
						// Takes the first call flagged IsPrimaryCaller and loads the shared call
						// by its key; any later primary callers are ignored.
						foreach(ICustomerCall oCall in oServiceRequest.CustomerCalls) 
						{
							if(oCall.IsPrimaryCaller) 
							{
								oCustomerCall.CustomerCallKey = oCall.CustomerCallKey;
								result = oCustomerCall.LoadByKey();
								break;
							}
						}
					}
					else
					{
						// Both the call and its request must still be in CompList; either one
						// missing is handled as an expired session.
						result = HandleSessionExpiration();
					}
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		/// <summary>
		/// Reload data into a ServiceRequestInspectionCollection component
		/// </summary>
		/// <returns></returns>
		private Result ReloadServiceRequestInspectionCollection()
		{
			Result result = Result.Success;
			IServiceRequestInspectionCollection oServiceRequestInspectionCollection = (IServiceRequestInspectionCollection)CompList.GetByID(m_ServiceRequestInspection);
			if (oServiceRequestInspectionCollection != null)
			{
				result = oServiceRequestInspectionCollection.Clear();

				if (result.IsSuccess)
				{
					// The collection filters on the request number from state, so
					// ServiceRequestNumber must be saved before this reload.
					oServiceRequestInspectionCollection.ServiceRequest = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					result = oServiceRequestInspectionCollection.Load();
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		
		/// <summary>
		/// get control name among VContext.ControlValues list
		/// </summary>		
		/// <param name="sName">control name</param>
		/// <returns></returns>
		private string GetControlName(string sName)
		{
			string sControllName = "";

			// Client control keys carry a container prefix, so matching is done on the end of the
			// key; for example "tab1_ebTakenByName" matches "ebTakenByName".
			IDictionaryEnumerator en = VContext.ControlValues.GetEnumerator();
			if (en != null)
			{
				while (en.MoveNext())
				{
					// The first key with the suffix in enumeration order wins; "" is returned when
					// none matches, and callers test for that before use.
					if (en.Key.ToString().EndsWith(sName))
					{
						sControllName = en.Key.ToString();
						break;
					}
				}
			}

			return sControllName;
		}

		/// <summary>
		/// In order to use the grid state applet, set new properties with chilren property of the
		/// state will eable the grid that is on a different applet to allow event handling from the same applet.
		/// Grid State act as a shared state that persist and let instances of the grids that are idential to share
		/// the same properties.
		/// </summary>
		/// <returns></returns>
		private Result SetInspectionLogGridStateProperty()
		{
			Result result = Result.Success;

			string sControllName = GetControlName(m_InspectionLog_Grid_ID);

			// When the grid is not on this request, nothing is refreshed and Success is returned.
			if (sControllName != null && sControllName.Length > 0)
			{
				GridState gridstate = GetControlValue(sControllName) as GridState;
				if (gridstate != null)
				{
					// The grid state is shared by grids with the same ID on other applets, so
					// refreshing it updates them from this applet.
					result = gridstate.Refresh(true);
				}
			}

			return result;
		}


		/// <summary>
		/// In order to use the grid state applet, set new properties with chilren property of the
		/// state will eable the grid that is on a different applet to allow event handling from the same applet.
		/// Grid State act as a shared state that persist and let instances of the grids that are idential to share
		/// the same properties.
		/// </summary>
		/// <returns></returns>
		private Result SetAssociatedCasesGridStateProperty()
		{
			Result result = Result.Success;

			string sControllName = GetControlName(m_Case_Grid_ID);

			if (sControllName != null && sControllName.Length > 0)
			{
				GridState gridstate = GetControlValue(sControllName) as GridState;
				if (gridstate != null)
				{
					// Same lookup as the inspection log grid, but for the associated cases grid
					// ID.
					result = gridstate.Refresh(true);
				}
			}

			return result;
		}

		/// <summary>
		/// Set MobileNavBar
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public Result SetMobileNavBar(System.Web.UI.Page page)
		{
			Result result = Result.Success;

			IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

			// Only mobile requests, marked IsMobile "Y", change the navigation bar; all other
			// requests return Success untouched.
			if (oServiceRequest != null
				&& oServiceRequest.IsMobile == "Y"
				&& page != null && page.Controls.Count > 0)
			{
				NavigationBar navigationBar = ((Welririx.UI.Web.Controls.Page)Page).FindNaviBar();

				if (navigationBar != null)
				{
					Button btn = null;
					// Picks the first button of the RelatedInformation predefined type; without
					// one nothing is changed.
					foreach (Button button in navigationBar.Items)
					{
						if (button.PredefinedType == Button.PredefinedButtons.RelatedInformation)
						{
							btn = button;
							break;
						}
					}

					if (btn != null)
					{
						// The button is enabled when the user has access right 12331 and disabled
						// when not, so both states are sent to the client on each call.
						if (CurrentUser.HasAccess(12331))
						{
							Page.AddCommand(new CmdSetInternalButtonDisabled(btn.ID, false));
						}
						else
						{
							Page.AddCommand(new CmdSetInternalButtonDisabled(btn.ID, true));
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Load Data TablePager  into Grid
		/// </summary>
		/// <param name="oDataTable"></param>
		/// <param name="sGridName"></param>
		/// <returns></returns>
		private Result LoadDataTableToGrid(DataTablePager oDataTable, string sGridName)
		{
			Result result = Result.Success;

			// A null table is a no-op that returns Success.
			if (oDataTable != null)
			{
				// A server-side Grid on this applet is filled directly; otherwise the data goes to
				// the shared GridState found by the control name suffix.
				Grid grid = (Grid) FindControl(sGridName);

				if (grid != null)
				{
					result = grid.AddData(oDataTable);
				}
				else
				{
					string sControlName = GetControlName(sGridName);

					if ( sControlName != null && sControlName != "" && sControlName.Length > 0)
					{
						GridState oState = GetControlValue(sControlName) as GridState;

						if (oState != null)
						{
							result = oState.AddData(oDataTable);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Merge Request Type coulmn (PROBCODE and PROBDESC)
		/// </summary>
		/// <param name="oDataTable"></param>
		/// <returns></returns>
		protected DataTablePager MergeRequestTypeColumn(DataTablePager oDataTable)
		{
			// Works on a copy, so the caller's table keeps its PROBCODE and PROBDESC columns.
			DataTablePager oDataMergedTable = oDataTable.Copy();
			oDataMergedTable.Columns.Remove("PROBCODE");
			oDataMergedTable.Columns.Remove("PROBDESC");
			oDataMergedTable.Columns.Add("PROB");

			int i = 0;
			// Rows of the copy line up with the source by position, so the counter i addresses the
			// same row in both tables.
			foreach (DataRow dr in oDataTable.Rows)
			{
				string sProbCode = dr["PROBCODE"].ToString();
				string sProbDesc = dr["PROBDESC"].ToString();
				string sProb = null;

				// Code "A1" with description "Leak" gives "A1 - Leak"; code only gives "A1";
				// description only gives " - Leak"; both empty leave PROB null.
				if (sProbCode.Length > 0)
				{
					sProb = sProbCode;
				}
		
				if (sProbDesc.Length > 0)
				{
					sProb = sProb + " - " + sProbDesc;
				}

				oDataMergedTable.Rows[i]["PROB"] = sProb;
				i++;
			}

			return oDataMergedTable;
		}

		/// <summary>
		/// Assigns an AddressKey to an object
		/// </summary>
		/// <param name="nAddressKey">nAddressKey</param>
		/// <param name="bSelectParcelAddress"></param>		
		/// <returns></returns>
		private Result AssignAddressKey(int nAddressKey, out bool bSelectParcelAddress)
		{
			Result result = Result.Success;
			bSelectParcelAddress = false;

			IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

			if (oServiceRequest != null)
			{
				int nServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));

				//make sure _ServiceRequest has latest data
				IServiceRequest oSRResult = (IServiceRequest)this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				oSRResult.ServiceRequestNumber = nServiceRequestNumber;
				result = oSRResult.Load();

				if (result.IsSuccess)
				{
					result = oServiceRequest.Asset.Load();
				}
				
				if (result.IsSuccess)
				{
					// The parcel version is reset to 0 before the load.
					oServiceRequest.Parcel.Version = 0;
					result = oServiceRequest.Parcel.Load();
				}

				if (result.IsSuccess)
				{
					// The asset's address key is read after the asset reload above, so it reflects
					// the current asset.
					int nAssetAddressKey			= oServiceRequest.Asset.Address.AddressKey;
					int nDefaultParcelAddressKey	= 1;
					int nParcelKey = oServiceRequest.Parcel.ParcelKey;
					
					// When neither asset nor parcel has changed, the address key passed in is used
					// as is.
					if (oServiceRequest.Asset.AssetKey == oSRResult.Asset.AssetKey &&
						oServiceRequest.Parcel.ParcelKey == oSRResult.Parcel.ParcelKey)
					{
						oServiceRequest.Address.AddressKey = nAddressKey;
					}
					//This is a corner case, shouldn't happen in normal flow. just in case.
					else if (nAssetAddressKey > 1 && oServiceRequest.Asset.AssetKey != oSRResult.Asset.AssetKey)
					{
						oServiceRequest.Address.AddressKey = nAssetAddressKey;
						this.SaveStateValue("RefreshInfoviewer", true);
					}
						//This is a corner case, shouldn't happen in normal flow. just in case.
					else if (nParcelKey > 1 && oServiceRequest.Parcel.ParcelKey != oSRResult.Parcel.ParcelKey)
					{
						if (oServiceRequest.Parcel.AddressParcelLinks.Count > 1)
						{
							bSelectParcelAddress = true;
						}
						else if (oServiceRequest.Parcel.AddressParcelLinks.Count == 1)
						{
							// The loop runs exactly once here because the count is 1; it just
							// reads the single link's address key.
							foreach (IAddressParcelLink oAddressParcelLink in oServiceRequest.Parcel.AddressParcelLinks)
							{
								nDefaultParcelAddressKey = oAddressParcelLink.Address.AddressKey;
							}

							oServiceRequest.Address.AddressKey = nDefaultParcelAddressKey;
						}

						// If none of the three cases applies, the address is left unchanged and no
						// refresh is flagged.
						this.SaveStateValue("RefreshInfoviewer", true);						
					}
				}
			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;
		}

		public Result OnAccountNumberChange()
		{
			Result result = Result.Success;
			// The typed account number is kept in session only for users with the account inquiry
			// right.
			if (CurrentUser.HasAccess(WACrmAccountInquire))
			{
				VContext.Session[SessionAccountNumber] = (string)GetControlValContaining(CONTROL_EDITBOX_ACCOUNT_NUMBER);
			}
			return result;
		}
		#endregion

		#region Information tab private method
		/// <summary>
		/// Load Information tab detail
		/// </summary>
		/// <returns></returns>
		private Result LoadInformationTabDetail()
		{
			Result result = Result.Success;
			IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
			if (oServiceRequest != null)
			{
				EditBox editBox = (EditBox) FindControl("ebTakenByName");
				if (editBox != null)
				{
					// The code treats an employee ID of "1" or empty as no taker, and in that case
					// leaves the box text as it was.
					if (oServiceRequest.TakenBy != null && oServiceRequest.TakenBy.EmployeeID != "1" && oServiceRequest.TakenBy.EmployeeID != "")
					{
						editBox.Text = oServiceRequest.TakenBy.Contact.Identity.FirstName 
							+ " " + oServiceRequest.TakenBy.Contact.Identity.LastName;
					}
				}
                
                if (result.IsSuccess)
                {
                    // Asset type controls are set only when everything before has succeeded.
                    result = SetAssetTypesToControl(false, oServiceRequest);
                }

                // The account box is marked Required only when the request type needs an account
                // and the user may inquire on accounts.
                if (GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER) != null)
				{
                    result += Page.AddCommand(new CmdSetControlAttribute(
                        GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER), 
                        "Required", 
                        oServiceRequest.RequestType.IsAccountRequired && CurrentUser.HasAccess(WACrmAccountInquire)));
				}				
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		/// <summary>
		/// Reload data into other event tab controls
		/// </summary>
		/// <returns></returns>
		private Result ReloadInformationTabDetail()
		{
			Result result = Result.Success;
			IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
			if (oServiceRequest != null)
			{
				string sControlName = GetControlName("ebTakenByName");
				if (sControlName != null && sControlName.Length > 0)
				{
					// Unlike the Load method, a blank is sent when there is no taker, so a name
					// left from an earlier request is overwritten on the client.
					string sValue = " ";

					if (oServiceRequest.TakenBy != null && oServiceRequest.TakenBy.EmployeeID != "1" && oServiceRequest.TakenBy.EmployeeID != "")
					{
						sValue = oServiceRequest.TakenBy.Contact.Identity.FirstName + " " + oServiceRequest.TakenBy.Contact.Identity.LastName;
					}

					result = SetControlValue(sControlName, sValue);
				}

                if (GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER) != null)
                {
                    result += Page.AddCommand(new CmdSetControlAttribute(
                        GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER),
                        "Required",
                        oServiceRequest.RequestType.IsAccountRequired && CurrentUser.HasAccess(WACrmAccountInquire)));
                }				
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		public Result OnClickOpenAccount()
		{
			Result result = Result.Success;

			IServiceRequest oServiceRequest = CompList.GetByID(m_ServiceRequest) as IServiceRequest;

			string sAccountNumber = Converter.CastToString(GetControlValue(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER)));

			if (oServiceRequest != null)
			{
				// Opening an account needs the One-Off Charge license; without it the user gets a
				// message box instead.
				if (CurrentUser.HasLicense(m_licOneOffCharge))
				{
					// The account already linked to the request, key above 1, takes precedence
					// over the number typed in the box.
					if (oServiceRequest.Account.AccountKey > 1)
					{
						result += CallChildApplet("Welririx.Billing.AccountInformationViewerApplet", null, oServiceRequest.Account.AccountKey);
					}
					else if (sAccountNumber != NullDefault.StringDefault)
					{
						IAccount oAccount = this.NewComponent("Welririx.Billing.Account", CurrentUser) as IAccount;
						if (oAccount != null)
						{
							oAccount.Number = sAccountNumber.Trim();
							result += oAccount.LoadByID();
						}
						if (result.IsSuccess && oAccount.IsLoaded)
						{
							result += CallChildApplet("Welririx.Billing.AccountInformationViewerApplet", null, oAccount.AccountKey);
						}
					}
				}
				else
				{
					result = OpenMessageBox("User does not have Billing License to add One-Off-Charge");
				}
			}

			return result;
		}
		#endregion

		#region Primary Call tab
		/// <summary>
		/// Load Primary Call Tab detail
		/// </summary>
		/// <returns></returns>
		private Result LoadPrimaryCallTabDetail()
		{
			Result result = Result.Success;
			ICustomerCall oCustomerCall = (ICustomerCall) CompList.GetByID(m_CustomerCall);
			if (oCustomerCall != null)
			{
				EditBox editBox = (EditBox) FindControl("ebCallTakenByName");
				if (editBox != null)
				{
					if (oCustomerCall.TakenBy != null && oCustomerCall.TakenBy.EmployeeID != "1" && oCustomerCall.TakenBy.EmployeeID != "")
					{
						editBox.Text = oCustomerCall.TakenBy.Contact.Identity.FirstName 
							+ " " + oCustomerCall.TakenBy.Contact.Identity.LastName;
					}
				}

				editBox = (EditBox) FindControl("ebCallDuration");
				if (editBox != null)
				{
					// CallDuration is read as seconds; for example 3725 gives the text "01:02:05".
					TimeSpan span = new TimeSpan(0, 0, 0, oCustomerCall.CallDuration);
					editBox.Text = span.ToString();
				}

				int nServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
				DataSetPager dsPagerOtherCall = null;
				// Other callers are the non-primary calls of the same request, loaded into the
				// other calls grid.
				result = SearchOtherCustomerCall(nServiceRequestNumber, out dsPagerOtherCall);
				if (result.IsSuccess && dsPagerOtherCall != null)
				{
					result = LoadDataTableToGrid(dsPagerOtherCall.Tables[0], m_OtherCalls_Grid_ID);
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		/// <summary>
		/// Reload data into other event tab controls
		/// </summary>
		/// <returns></returns>
		private Result ReloadPrimaryCallTabDetail()
		{
			Result result = Result.Success;
			ICustomerCall oCustomerCall = (ICustomerCall) CompList.GetByID(m_CustomerCall);
			if (oCustomerCall != null)
			{
				string sControlName = GetControlName("ebCallTakenByName");
				if (sControlName != null && sControlName.Length > 0)
				{
					// A blank replaces the name when there is no taker, for the same reason as on
					// the Information tab.
					string sValue = " ";

					if (oCustomerCall.TakenBy != null && oCustomerCall.TakenBy.EmployeeID != "1" && oCustomerCall.TakenBy.EmployeeID != "")
					{
						sValue = oCustomerCall.TakenBy.Contact.Identity.FirstName + " " + oCustomerCall.TakenBy.Contact.Identity.LastName;
					}

					result = SetControlValue(sControlName, sValue);
				}

				sControlName = GetControlName("ebCallDuration");
				if (sControlName != null && sControlName.Length > 0)
				{
					TimeSpan span = new TimeSpan(0, 0, 0, oCustomerCall.CallDuration);
					result = SetControlValue(sControlName, span.ToString());
				}

				// The contact child applet is reloaded with the call's contact key only when the
				// updates above succeeded and the call has a contact.
				if (result.IsSuccess && oCustomerCall.Contact != null)
				{
					int nContactKey = oCustomerCall.Contact.ContactKey;
					VisualDelegate oChildApplet = FindChild("Welririx.Resources.ContactDisableCanEditApplet");
					
					if (oChildApplet != null)
					{
						result = CallChildApplet(oChildApplet, "LoadContact", nContactKey);
					}
				}

				if (result.IsSuccess)
				{
					int nServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					DataSetPager dsPagerOtherCall = null;
					result = SearchOtherCustomerCall(nServiceRequestNumber, out dsPagerOtherCall);
					if (result.IsSuccess && dsPagerOtherCall != null)
					{
						result = LoadDataTableToGrid(dsPagerOtherCall.Tables[0], m_OtherCalls_Grid_ID);
					}
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		
		/// <summary>
		/// Search SR ServiceRequest Number
		/// </summary>
		/// <param name="nServiceRequestNumber">An integer for ServiceRequestNumber</param>
		/// <param name="dsp">a DataSetPager object</param>
		/// <returns>Welririx.Core.Result</returns>
		private Result SearchOtherCustomerCall(int nServiceRequestNumber, out DataSetPager dsp)
		{
			Result result = Result.Success;

			// dsp stays null on any failure, which is why callers check it before reading
			// Tables[0].
			dsp = null;

			string sCommonID = "CRM";
			string sInstance = m_CustomerCall;

			// Define the DBFieldList
			DBOperativeCollection oFields = new DBOperativeCollection();
			// These selected columns become the columns of the other calls grid.
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".CustomerCallKey"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".TakenBy.EmployeeID"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".CallDateTime"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.Identity.FirstName"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.Identity.LastName"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.AddressLine1"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.AddressLine2"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.City"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.State"));
			oFields.Add(new IDOperativeByCommonID(sCommonID, sInstance+".Contact.PostalCode"));			

			// Define the DBSearch
			DBOperativeCollection oSearch = new DBOperativeCollection();
			// Filters to calls of the given request that are not the primary caller ("N").
			oSearch.Add(new IDOperativeByCommonID(sCommonID, sInstance+".ServiceRequest.ServiceRequestNumber", ComparisonOperator.Equal, nServiceRequestNumber));
			oSearch.Add(new IDOperativeByCommonID(sCommonID, sInstance+".IsPrimaryCaller", ComparisonOperator.Equal, "N"));

			DataSource source = new DataSource();
			if(source != null)
			{
				Welririx.Core.Data.SchemaLoader loader = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());
				CDBSchema schema = null;
				// The schema starts from the call's contact and then adds the taker, the contact
				// identity and the request; the chain stops at the first failure, and that result
				// is returned.
				result = loader.GenerateSchemaByCommonID(sCommonID, sInstance+".Contact", ref schema);
				if(result.IsSuccess)
					result = loader.AddToSchemaByCommonID(sCommonID, sInstance+".TakenBy", ref schema);
				if(result.IsSuccess)
					result = loader.AddToSchemaByCommonID(sCommonID, sInstance+".Contact.Identity", ref schema);
				if(result.IsSuccess)
					result = loader.AddToSchemaByCommonID(sCommonID, sInstance+".ServiceRequest", ref schema);

				if(result.IsSuccess)
					result = source.Init(schema, CurrentUser.GetProvider());

				if(result.IsSuccess)
				{
					// At most 200 calls are returned, as a single table.
					source.MaxRecords = 200;
					result = source.Select_AsSingleTable(oFields, oSearch, null, ref dsp);
				}
			}

			return result;
		}
		#endregion

		#region FillCostSummaryTab
		/// <summary>
		/// Fill CostSummaryTab
		/// This method will be invoked by &lt;cmd type=CallAppletMethod DelegateID=Page MethodName=FillCostSummaryTab CallParameter1=Service&gt;
		/// </summary>
		/// <returns></returns>
		public Result FillCostSummaryTab(params object[] keys)
		{
			Result result = Result.Success;

			// First load the child applet
            CmdFillTab cmd = new CmdFillTab(VContext.SourceID, (string)keys[0],
                                            PagePath + "/SRInfoViewer_ResourceUsage.ascx", false, "");

			result = Page.AddCommand(cmd);

			if(result.IsSuccess)
			{
				// Child controls are preloaded so the costs container can be found by FindControl
				// below; without it the container would not yet exist.
				result = cmd.PreloadChildControls();
			}

			UserControlContainer costsApplet = (UserControlContainer)FindControl("uccCostsGrid");
			IServiceRequest oSR = (IServiceRequest) CompList.GetByID(m_ServiceRequest);
			if (result.IsSuccess && oSR != null)
			{
				// The costs applet is added inside the container and given the shared request
				// component.
				result += AddChildAppletEx(null, "Welririx.CRM.CRMCostsApplet", costsApplet.ClientID, null, oSR);
			}
			return result;
		}

		/// <summary>
		/// LoadResourceUsage
		/// </summary>
		/// <returns></returns>
		private Result LoadResourceUsage()
		{
			Result result = Result.Success;
			IServiceRequest oSR = (IServiceRequest) CompList.GetByID(m_ServiceRequest);

			if (result.IsSuccess)
			{
				VisualDelegate oChildApplet = FindChild("Welririx.CRM.CRMCostsApplet");                 
				if (oChildApplet != null)
				{
					// The costs child applet reloads itself from the request number; if the child
					// has not been added, nothing is loaded and Success is returned.
					result = CallChildApplet(oChildApplet, "LoadPrimaryKey", oSR.ServiceRequestNumber);
				}
			}

			return result;
		}

		#endregion

		#region Cost summary private method
		/// <summary>
		/// Reload data into a ContractorInspectionCostCollection component
		/// </summary>
		/// <returns></returns>
		private Result ReloadContractorInspectionCostCollection()
		{
			Result result = Result.Success;
			IContractorInspectionCostCollection oContractorInspectionCostCollection = (IContractorInspectionCostCollection)CompList.GetByID(m_Contractor);
			if (oContractorInspectionCostCollection != null)
			{
				// Clearing and then setting the request filter before Load keeps costs from an
				// earlier request out of the collection.
				result = oContractorInspectionCostCollection.Clear();

				if (result.IsSuccess)
				{
					oContractorInspectionCostCollection.ServiceRequest = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					result = oContractorInspectionCostCollection.Load();
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}

		/// <summary>
		/// Reload data into a FleetEquipmentInspectionCostCollection component
		/// </summary>
		/// <returns></returns>
		private Result ReloadFleetEquipmentInspectionCostCollection()
		{
			Result result = Result.Success;
			IFleetEquipmentInspectionCostCollection oFleetEquipmentInspectionCostCollection = (IFleetEquipmentInspectionCostCollection)CompList.GetByID(m_FleetEquipment);
			if (oFleetEquipmentInspectionCostCollection != null)
			{
				result = oFleetEquipmentInspectionCostCollection.Clear();

				if (result.IsSuccess)
				{
					// Same clear, filter and load order as the contractor costs, using the fleet
					// equipment component.
					oFleetEquipmentInspectionCostCollection.ServiceRequest = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					result = oFleetEquipmentInspectionCostCollection.Load();
				}
			}
			else
			{				
				result = HandleSessionExpiration();
			}
			return result;
		}
		#endregion
	} 
} 
