/*
 * Refreshes the contents of the service request viewer's tabs. It reloads the per-resource
 * inspection cost collections and refreshes their grids, fills the inspector name, queries linked
 * service requests into a grid, rebuilds the collections associated with the request, swaps
 * detail-page extensions into the submittal questionnaire tab, and loads the usage readings child
 * applet. Most methods look up their component in CompList by a stored ID and fall back to
 * HandleSessionExpiration when it is missing. The request is identified by the
 * ServiceRequestNumber state value, and the submittal tab relies on the SubmittalUcc and
 * CurrentPageExtensionCollection state values, which HandleSubmittalQuestionnairePage and its
 * helpers write, read and clear in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.Logging;
using Welririx.AddressApplet;
using Welririx.AssetManagement;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Ledger;
using Welririx.Resources;
using Welririx.Security.Authorization;
using Welririx.UI.Web;
using Welririx.UI.Web.Compatibility;
using Welririx.UI.Web.Controls;
using Welririx.BP;
using Welririx.Billing;
using Welririx.CDR.CodeEnforcement;


namespace Welririx.CRM
{
	public partial class SRInfoViewerChildApplet : Welririx.UI.Web.InfoViewerApplet
	{
		#region Inspection Tab Resrouce Inspection Costs
		/// <summary>
		/// Reloads the plant equipment cost collection for the current request. It clears the
		/// collection, points it at the ServiceRequestNumber state value, then loads it. The load
		/// is skipped if the clear fails, and a component missing from CompList is treated as an
		/// expired session. The four methods that follow repeat this pattern for their own
		/// collections.
		/// </summary>
		private Result ReloadPlantEquipmentInspectionCostCollection()
		{
			Result res = Result.Success;
			IPlantEquipmentInspectionCostCollection plantEquipmentInspectionCostCollection =
				(IPlantEquipmentInspectionCostCollection)this.CompList.GetByID(m_PlantEquipment);
			if (plantEquipmentInspectionCostCollection != null)
			{
				// Clearing first keeps rows from a previously viewed request out of the reloaded
				// collection.
				res = plantEquipmentInspectionCostCollection.Clear();
				if (res.IsSuccess)
				{
					plantEquipmentInspectionCostCollection.ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					res = plantEquipmentInspectionCostCollection.Load();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		/// <summary>
		/// Same clear, set and load sequence as the plant equipment reload, applied to the extra
		/// item cost collection under m_ExtraItem.
		/// </summary>
		private Result ReloadExtraItemInspectionCostCollection()
		{
			Result res = Result.Success;
			IExtraItemInspectionCostCollection extraItemInspectionCostCollection =
				(IExtraItemInspectionCostCollection)this.CompList.GetByID(m_ExtraItem);
			if (extraItemInspectionCostCollection != null)
			{
				res = extraItemInspectionCostCollection.Clear();
				if (res.IsSuccess)
				{
					extraItemInspectionCostCollection.ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					res = extraItemInspectionCostCollection.Load();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		/// <summary>
		/// Same clear, set and load sequence, applied to the labor cost collection under m_Labor.
		/// </summary>
		private Result ReloadLaborInspectionCostCollection()
		{
			Result res = Result.Success;
			ILaborInspectionCostCollection laborInspectionCostCollection =
				(ILaborInspectionCostCollection)this.CompList.GetByID(m_Labor);
			if (laborInspectionCostCollection != null)
			{
				res = laborInspectionCostCollection.Clear();
				if (res.IsSuccess)
				{
					laborInspectionCostCollection.ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					res = laborInspectionCostCollection.Load();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		/// <summary>
		/// Same clear, set and load sequence, applied to the tool cost collection under m_Tool.
		/// </summary>
		private Result ReloadToolInspectionCostCollection()
		{
			Result res = Result.Success;
			IToolInspectionCostCollection toolInspectionCostCollection =
				(IToolInspectionCostCollection)this.CompList.GetByID(m_Tool);
			if (toolInspectionCostCollection != null)
			{
				res = toolInspectionCostCollection.Clear();
				if (res.IsSuccess)
				{
					toolInspectionCostCollection.ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					res = toolInspectionCostCollection.Load();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		/// <summary>
		/// Same clear, set and load sequence, applied to the vehicle cost collection under
		/// m_Vehicle.
		/// </summary>
		private Result ReloadVehicleInspectionCostCollection()
		{
			Result res = Result.Success;
			IVehicleInspectionCostCollection vehicleInspectionCostCollection =
				(IVehicleInspectionCostCollection)this.CompList.GetByID(m_Vehicle);
			if (vehicleInspectionCostCollection != null)
			{
				res = vehicleInspectionCostCollection.Clear();
				if (res.IsSuccess)
				{
					vehicleInspectionCostCollection.ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					res = vehicleInspectionCostCollection.Load();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		/// <summary>
		/// Refreshes the grid state of each resource usage grid whose control name resolves to a
		/// GridState. Grids with no name or no state are skipped.
		/// </summary>
		private Result SetResourceUsageGridStateProperty()
		{
			Result res = Result.Success;
			String sID = GetControlName(m_Contractor_Grid_ID);
			// A null or empty control name means no refresh is attempted for that grid.
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsContractor =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsContractor != null)
				{
					res = gsContractor.Refresh(true);
				}
			}
			sID = GetControlName(m_FleetEquipment_Grid_ID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsFleetEquipment =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsFleetEquipment != null)
				{
					res = gsFleetEquipment.Refresh(true);
				}
			}
			sID = GetControlName(m_PlantEquipment_Grid_ID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsPlantEquipment =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsPlantEquipment != null)
				{
					res = gsPlantEquipment.Refresh(true);
				}
			}
			sID = GetControlName(m_ExtraItem_Grid_ID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsExtraItem =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsExtraItem != null)
				{
					res = gsExtraItem.Refresh(true);
				}
			}
			sID = GetControlName(m_Labor_Grid_ID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsLabor =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsLabor != null)
				{
					res = gsLabor.Refresh(true);
				}
			}
			sID = GetControlName(m_Tool_Grid_ID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsTool =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsTool != null)
				{
					res = gsTool.Refresh(true);
				}
			}
			sID = GetControlName(m_Vehicle_Grid_ID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gsVehicle =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gsVehicle != null)
				{
					res = gsVehicle.Refresh(true);
				}
			}
			// Each refresh overwrites res, so the returned result is that of the last grid
			// refreshed. A failed refresh on one grid does not stop the later ones.
			return res;
		}
		#endregion

		#region Inspection Tab Details
		/// <summary>
		/// Writes the inspector name straight into the control found on the page, then loads the
		/// schedule image, whose result becomes the method's result.
		/// </summary>
		private Result LoadInspectionTabDetail()
		{
			Result res = Result.Success;

			IServiceRequest sr = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
			if (sr != null)
			{
				Welririx.UI.Web.Controls.EditBox ebInspectorName =
					(Welririx.UI.Web.Controls.EditBox)FindControl("ebInspectorName");
				if (ebInspectorName != null)
				{
					// An inspector whose EmployeeID is "1" or empty leaves the box as it was.
					// Otherwise the box gets the first name, a space and the last name.
					if (sr.Inspector != null && sr.Inspector.EmployeeID != "1" && sr.Inspector.EmployeeID != "")
					{
						ebInspectorName.Text = sr.Inspector.Contact.Identity.FirstName + " "
							+ sr.Inspector.Contact.Identity.LastName;
					}
					
					// The schedule image is loaded only when the name box exists.
					res = LoadScheduleImage();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}

		/// <summary>
		/// Reload counterpart of LoadInspectionTabDetail: instead of writing to the control object,
		/// it sets the value through the control name.
		/// </summary>
		private Result ReloadInspectionTabDetail()
		{
			Result res = Result.Success;

			IServiceRequest sr = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
			if (sr != null)
			{
				String sID = GetControlName("ebInspectorName");
				if (sID != null && sID.Length > 0)
				{
					// Defaults to a single space, so when there is no usable inspector the field
					// is still overwritten and a name from the previously shown request is
					// replaced.
					String sValue = " ";
					if (res.IsSuccess)
					{
						if (sr.Inspector != null && sr.Inspector.EmployeeID != "1" && sr.Inspector.EmployeeID != "")
						{
							sValue = sr.Inspector.Contact.Identity.FirstName + " "
								+ sr.Inspector.Contact.Identity.LastName;
						}
						res = SetControlValue(sID, sValue);
					}
					// The schedule image result is not assigned to res, so the returned result
					// reflects only the inspector field update.
					LoadScheduleImage();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		#endregion

		#region Linked Request

		/// <summary>
		/// Runs the linked request search and, only when it succeeds and returns a pager, loads the
		/// rows into the linked request grid.
		/// </summary>
		private Result LoadLinkedServiceRequestsToGrid()
		{
			Result res = Result.Success;
			DataSetPager dsp = null;
			res = SearchLinkedServiceRequest(out dsp);

			if (res.IsSuccess && dsp != null)
			{
				// The request type column is merged into the first table of the result, and paging
				// is switched off on the resulting pager before it goes to the grid.
				DataTablePager dtp = MergeRequestTypeColumn(dsp.Tables[0]);
				dtp.AutoPage = false;
				res = LoadDataTableToGrid(dtp, m_LinkedRequest_Grid_ID);
			}
			return res;
		}

		/// <summary>
		/// Builds and runs a single-table query over service requests whose LinkedServiceRequest
		/// number equals the current ServiceRequestNumber. Each row returns the number, request
		/// type and description, priority and responsibility codes, and inspector employee ID. odsp
		/// stays null if any schema step fails.
		/// </summary>
		private Result SearchLinkedServiceRequest(out DataSetPager odsp)
		{
			Result res = Result.Success;

			odsp = null;
			// The current request's number is the value the linked requests must point at.
			int iServiceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
			String sDomainName = "CRM";
			String sCompName = m_ServiceRequest;
			// Attribute IDs are common IDs prefixed with the service request component ID; with a
			// component ID of SR, the first becomes "SR.ServiceRequestNumber".
			DBOperativeCollection dbcAttributes = new DBOperativeCollection();
			dbcAttributes.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".ServiceRequestNumber"));
			dbcAttributes.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".RequestType.RequestType"));
			dbcAttributes.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".RequestType.RequestDescription"));
			dbcAttributes.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".Priority.Code"));
			dbcAttributes.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".Responsibility.Code"));
			dbcAttributes.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".Inspector.EmployeeID"));
				
			DBOperativeCollection dbcWhere = new DBOperativeCollection();
			dbcWhere.Add(new IDOperativeByCommonID(sDomainName, sCompName + ".LinkedServiceRequest.ServiceRequestNumber",
				ComparisonOperator.Equal, iServiceRequestNumber));

			DataSource dsCRM_Case = new DataSource();
			if (dsCRM_Case != null)
			{
				SchemaLoader loader =
					ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());
				CDBSchema schema = null;
				// The schema starts from Priority, and each related component used in the
				// attribute and where lists is added in turn. Each step runs only if the previous
				// one succeeded, so the first failure is what the method returns.
				res = loader.GenerateSchemaByCommonID(sDomainName, sCompName + ".Priority", ref schema);
				if (res.IsSuccess)
				{
					res = loader.AddToSchemaByCommonID(sDomainName, sCompName + ".Responsibility", ref schema);
				}
				if (res.IsSuccess)
				{
					res = loader.AddToSchemaByCommonID(sDomainName, sCompName + ".Inspector", ref schema);
				}
				if (res.IsSuccess)
				{
					res = loader.AddToSchemaByCommonID(sDomainName, sCompName + ".RequestType", ref schema);
				}
				if (res.IsSuccess)
				{
					res = loader.AddToSchemaByCommonID(sDomainName, sCompName + ".LinkedServiceRequest", ref schema);
				}
				if (res.IsSuccess)
				{
					// The data source is initialised with the finished schema and the current
					// user's provider before the select.
					res = dsCRM_Case.Init(schema, CurrentUser.GetProvider());
				}
				if (res.IsSuccess)
				{
					res = dsCRM_Case.Select_AsSingleTable(dbcAttributes, dbcWhere, null, ref odsp);
				}
			}
			return res;
		}
		#endregion

		#region SR Tab Component Collection Reloading

		/// <summary>
		/// A new component collection was created on the PivotId,
		/// set the query key (in the previous case monikor id of the pivot component)
		/// to get the collection into the infoviewerchildapplet.
		/// </summary>
		/// <param name="compServiceRequestID">ServiceRequest Cardinal Component ID.</param>
		/// <param name="compCollectionID">Collection Component ID.</param>
		/// <param name="gridID">Collection Grid ID.</param>
		/// <returns>Success / Failed.</returns>
		protected Result ReloadComponentServiceRequestCollection(string compServiceRequestID, string compCollectionID, string gridID)
		{
			Result res = Result.Success;

			// A missing pivot component returns Success without loading, clearing or refreshing
			// anything.
			IReadOnlyComponent comp = this.CompList.GetByID(compServiceRequestID) as IReadOnlyComponent;
			
			if (comp != null)
			{
				// The pivot is cleared, keyed by ServiceRequestNumber when it is one of the four
				// supported collection types, and loaded only after a successful clear. Any other
				// type is loaded without a key being set.
				res = comp.Clear();
				if (res.IsSuccess)
				{
					//pivot id was set in the user control when new subecomponent is added
					//the pivot id stores with the new collection componenet to which
					//the pivot component is associated
					if (comp is IApplicationServiceRequestCollection)
					{
						((IApplicationServiceRequestCollection)comp).ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					}
					else if (comp is IAssetInspectionServiceRequestCollection)
					{
						((IAssetInspectionServiceRequestCollection)comp).ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					}
					else if (comp is IOOCServiceRequestCollection)
					{
						((IOOCServiceRequestCollection)comp).ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					}
					else if (comp is IIncidentServiceRequestCollection)
					{
						((IIncidentServiceRequestCollection)comp).ServiceRequest =
						Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
					}
					res = comp.Load();
				}

				//No data found will cause problems in reload collection
				//and set component grid state property
				if (res.IsSuccess && !res.IsNoDataFound)
				{
					// Rebuilds the associated collection from the pivot's loaded entries.
					res = ReloadComponentCollection(compServiceRequestID, compCollectionID);
				}
				else
				{
					// When the pivot load failed or found nothing, the associated collection is
					// emptied instead. res then becomes the result of that clear, so a failed load
					// followed by a successful clear still reaches the grid refresh.
					IReadOnlyComponent unload = this.CompList.GetByID(compCollectionID) as IReadOnlyComponent;
					if (unload != null)
					{
						res = unload.Clear();
					}
				}
				if (res.IsSuccess)
				{
					// The grid is refreshed once the collection is in its final state, whether
					// rebuilt or emptied.
					res = SetAssociatedComponentGridStateProperty(gridID);
				}
			}
			return res;
		}

		/// <summary>
		/// Associated collection component entries/records retrieved.
		/// update the grid state value
		/// </summary>
		/// <param name="gridID">grid ID</param>
		protected Result SetAssociatedComponentGridStateProperty(string gridID)
		{
			// Single-grid form of the refresh in SetResourceUsageGridStateProperty. A grid with no
			// control name or no GridState returns Success untouched.
			Result res = Result.Success;
			string sID = GetControlName(gridID);
			if (sID != null && sID.Length > 0)
			{
				Welririx.UI.Web.Controls.GridState gridState =
					GetControlValue(sID) as Welririx.UI.Web.Controls.GridState;
				if (gridState != null)
				{
					res = gridState.Refresh(true);
				}
			}
			return res;
		}

		/// <summary>
		/// Reload Associated collection entries under servicerequest component
		/// </summary>
		/// <param name="compServiceRequestID">service request component ID</param>
		/// <param name="compCollectionID">Collection Component ID.</param>
		protected Result ReloadComponentCollection(string compServiceRequestID, string compCollectionID)
		{
			// Walks the pivot collection and adds each entry's associated component to the target
			// collection, which is cleared first. Application entries are not added directly: a
			// new code enforcement case is made for each, keyed by the application number, and
			// added only if its LoadByID finds data.
			Result res = Result.Success;

			IComponentCollection serviceReq = this.CompList.GetByID(compServiceRequestID) as IComponentCollection;

			if (serviceReq != null)
			{
				IComponentCollection comp = this.CompList.GetByID(compCollectionID) as IComponentCollection;
				
				if (comp != null)
				{
					res = comp.Clear();
					if (res.IsSuccess)
					{
						//service request component ie pivot for the associated collection.
						//retrieve associated collection's parent SR component entries
						if (serviceReq is IApplicationServiceRequestCollection)
						{
							// In this loop res is overwritten on each pass, so the result is that
							// of the last entry's load or add. An entry whose load fails or finds
							// nothing is skipped, and the loop continues.
							foreach (IApplicationServiceRequest item in serviceReq)
							{
								ICase crmCase = NewComponent("Welririx.CDR.CodeEnforcement.Case", CurrentUser) as ICase;
								if (crmCase != null)
								{
									crmCase.CaseNumber = item.Application.ApplicationNumber;
									res = crmCase.LoadByID();
									if (res.IsSuccess && !res.IsNoDataFound)
									{
										res = comp.Add(crmCase);
									}
								}
							}
						}
						else if (serviceReq is IAssetInspectionServiceRequestCollection)
						{
							// For asset inspection, one-off charge and incident pivots, each
							// entry's linked component is added directly and the results are
							// combined with +=.
							foreach (IAssetInspectionServiceRequest item in serviceReq)
							{
								res += comp.Add(item.AssetInspection);
							}
						}
						else if (serviceReq is IOOCServiceRequestCollection)
						{
							foreach (IOOCServiceRequest item in serviceReq)
							{
								res += comp.Add(item.OneoffCharge);
							}
						}
						else if (serviceReq is IIncidentServiceRequestCollection)
						{
							foreach (IIncidentServiceRequest item in serviceReq)
							{
								res += comp.Add(item.Incident);
							}
						}
					}
				}
				else
				{
					// A missing collection component and a missing pivot are both handled through
					// HandleSessionExpiration.
					res = HandleSessionExpiration();
				}
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		#endregion

		#region Submittal Questionnaire

		/// <summary>
		/// Decides whether the submittal questionnaire tab is shown for the current request. It
		/// records the container's client ID, reads the request's detail page records, and either
		/// replaces the previous page extensions with new ones or, when there are none, clears and
		/// hides the tab.
		/// </summary>
		private Result HandleSubmittalQuestionnairePage()
		{
			Result res = Result.Success;

			UserControlContainer uccSubmittalQuestionnaire =
				FindControl("uccSubmittalQuestionnaire") as UserControlContainer;
			if (uccSubmittalQuestionnaire != null)
			{
				// The client ID is kept in state so that RemovePreviousSubmittalTab and the swap
				// path in AddSubmittalQuestionnairePage can address the container through state.
				this.SaveStateValue("SubmittalUcc", uccSubmittalQuestionnaire.ClientID);
			}

			IServiceRequest oServiceRequest = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
			if (oServiceRequest == null)
			{
				// A null request yields an error result, which skips the detail page read and
				// everything after it.
				res = new Result(0L, ResultSeverity.Error, "Service request instance was null");
			}

			IDetailPageCollection allSRDetailPageCol = null;
			if (res.IsSuccess)
			{
				res = GetAllDetailPageRecords(ref allSRDetailPageCol);
			}

			if (res.IsSuccess)
			{
				if (allSRDetailPageCol.Count > 0)
				{
					//any previous SR detail page extensions should be removed
					//in case of switching from one service request .
					//No service request should hold page extensions if they
					//do not have any details to display.
					res = RemovePreviousSubmittalTab(oServiceRequest,false);
					// The old extensions were removed without clearing the tab, because new
					// content is added right after.
					if (res.IsSuccess)
					{
						res = AddSubmittalQuestionnairePage(oServiceRequest,allSRDetailPageCol);
					}	
				}
				else
				{
					// RemovePreviousSubmittalTab acts only when an extension collection is stored,
					// so the separate hide command below hides tabPage8 even for a request that
					// never had extensions.
					res = RemovePreviousSubmittalTab(oServiceRequest,true);
					if (res.IsSuccess)
					{
						res = Page.AddCommand(new CmdShowTab("tpSRInfoViewer", "tabPage8", false));
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Remove previous tab contents if existing .
		/// Check first if the user control tab has been 
		/// swapped first (ie has any extensions/contents)
		/// </summary>
		/// <param name="oServiceRequest">Service request instance</param>
		/// <param name="clearTab">Service request has no detail pages associated so the submittal tab needs to be cleared and hidden</param>
		/// <returns>Results</returns>
		private Result RemovePreviousSubmittalTab(IServiceRequest oServiceRequest, bool clearTab)
		{
			// Does nothing and returns Success when no extension collection is stored. Otherwise
			// the stored collection is dropped from state first, and each extension is removed
			// both as a child applet and from the request's Children. When clearTab is set, the
			// container is emptied, tabPage8 is hidden and tabPage1 made current, each step
			// running only after the previous one succeeded.
			Result res = Result.Success;

			AgencyPageExtensionColl previousPageCol = (AgencyPageExtensionColl)this.GetStateValue("CurrentPageExtensionCollection");
			if (previousPageCol != null)
			{
				this.ClearStateValue("CurrentPageExtensionCollection");

				//remove any previous detail page child applets
				string sChildKey;
				foreach (AgencyPageExtension pageExtRel in previousPageCol)
				{
					//removes the child applet from the infoviewer parent applet
					this.RemoveExtensionChild(pageExtRel);

					// The lookup key is the child moniker, a colon, then the value
					// Moniker.GetCompName returns for that moniker; it is used to find the child
					// in the request's Children.
					sChildKey = pageExtRel.ChildMoniker + ":"
						+ Welririx.Core.Business.Moniker.GetCompName(pageExtRel.ChildMoniker);
					
					//removes the child applet from the serviceRequest component
					((Welririx.Core.Business.Component)oServiceRequest).Children.RemoveByRef(
						((Welririx.Core.Business.Component)oServiceRequest).Children[sChildKey]);
				}

				if (clearTab)
				{
					res += Page.AddCommand(
									new CmdClearContainerControl((string)GetStateValue("SubmittalUcc")));
					if (res.IsSuccess)
					{
						res += Page.AddCommand(new CmdShowTab("tpSRInfoViewer", "tabPage8", false));
					}
					if (res.IsSuccess)
					{
						res += SetCurrentTab("tpSRInfoViewer", "tabPage1");
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Get all detail pges associated with the service request
		/// </summary>
		/// <param name="oServiceRequest">Service request instance</param>
		/// <param name="oSRDetailPageCol">Service request detail pages</param>
		/// <returns>Result</returns>
		private Result AddSubmittalQuestionnairePage(IServiceRequest oServiceRequest,IDetailPageCollection oSRDetailPageCol)
		{
			// The request is re-fetched from CompList, replacing the passed instance. Detail pages
			// are sorted by DisplayOrder, their ClassName values are collected in that order, and
			// the matching page extensions are fetched. When there are pages, the collection is
			// saved to state and tabPage8 is shown. The container is then filled directly when the
			// viewer is in view, or its contents are replaced by a swap command otherwise.
			Result res = Result.Success;

			ArrayList detailPageMonikers = new ArrayList();
			AgencyPageExtensionColl detailPageExtensionCol = null;
			
			int iSwappedContainerCount = 0;

			if (oSRDetailPageCol != null && oSRDetailPageCol.Count > 0)
			{
				oServiceRequest = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);

				if (oServiceRequest != null && res.IsSuccess)
				{
					// This count gates everything below. It stays 0 when there are no pages or the
					// request is missing, so nothing is saved or shown.
					iSwappedContainerCount = oSRDetailPageCol.Count;

					//sort by display order
					oSRDetailPageCol.Sort(
						delegate(IComponent x, IComponent y)
						{
							// Ascending DisplayOrder: pages with orders 3, 1 and 2 end up as 1, 2,
							// 3, which sets the order of the monikers passed to
							// GetPageExtensionCollection.
							return ((IDetailPage)x).DisplayOrder.
								CompareTo(((IDetailPage)y).DisplayOrder);
						});

					//gets the detail monikers
					foreach (IDetailPage detailPage in oSRDetailPageCol)
					{
						detailPageMonikers.Add(detailPage.ClassName);
					}

					//gets the agency page extensions for the detail monikers
					res += ServerApplication.GetPageExtensionCollection(detailPageMonikers, out detailPageExtensionCol);
				}
			}

			if (res.IsSuccess && iSwappedContainerCount > 0)
			{
				// Saving the collection here is what lets the next RemovePreviousSubmittalTab call
				// find and remove these extensions.
				this.SaveStateValue("CurrentPageExtensionCollection", detailPageExtensionCol);

				//show the custom page sub tab
				this.Page.AddCommand(new CmdShowTab("tpSRInfoViewer", "tabPage8", true));
				
				//fill the custom page sub tab
				if (this.InViewPage)
				{
					UserControlContainer uccSubmittalQuestionnaire =
					this.FindControl("uccSubmittalQuestionnaire") as UserControlContainer;
					if (uccSubmittalQuestionnaire != null)
					{
						this.SaveStateValue("SubmittalUcc", uccSubmittalQuestionnaire.ClientID);

						// Applet ID and moniker are set on the container before the extensions are
						// added into it with the given ascx. The added controls are then disabled.
						uccSubmittalQuestionnaire.AppletId = this.VContext.InstanceId;
						uccSubmittalQuestionnaire.AppletMoniker = this.VContext.Moniker.MonikerName;
						res += ServerControlUtils.AddPageExtensionCollection(
							detailPageExtensionCol, "SRInfoViewer_SubmittalQuestionnaire.ascx", uccSubmittalQuestionnaire);
						if (res.IsSuccess)
						{
							this.DisableAllControls(uccSubmittalQuestionnaire);
						}

					}
					else
					{
						res = new Result((object)this, 0L, ResultSeverity.Error,
							"Unable to find the submittal questionnaire user control.");
					}
				}
				else
				{
					string sContainerClientID = GetStateValue("SubmittalUcc") as string;

					ArrayList swappedContainerList = new ArrayList();

					// The swap proceeds only when the extension count equals the detail page
					// count. On a mismatch, the tab content is left unchanged and res stays as it
					// was.
					if (detailPageExtensionCol.List.Count == oSRDetailPageCol.Count)
					{
						AgencyExtensionContainer pec;
						CmdSwapAgencyView swap;

						foreach (AgencyPageExtension pageExtension in detailPageExtensionCol)
						{
							pec = new AgencyExtensionContainer(sContainerClientID, pageExtension);
							// Each extension gets its own absolutely positioned container pinned
							// to the top-left that follows the bottom and right edges. Its ID
							// comes from the applet moniker, so "A.B.C" gives
							// "SwappedContent_A_B_C".
							pec.ID = "SwappedContent_" + pageExtension.AppletMoniker.Replace(".", "_");
							pec.Style.Add("POSITION", "absolute");
							pec.Style.Add("LEFT", "0px");
							pec.Style.Add("TOP", "0px");
							pec.FollowsBottomEdge = true;
							pec.FollowsRightEdge = true;
							swappedContainerList.Add(pec);
						}

						res += ServerControlUtils.SwapPageExtensionColl(detailPageExtensionCol.List, VContext,
							sContainerClientID, swappedContainerList, out swap);
						// Controls delivered by the swap are disabled the same way as in the
						// in-view path.
						if (swap != null && ((Control)swap).Controls != null)
						{
							foreach (Control swappedControl in ((Control)swap).Controls)
							{
								DisableAllControls(swappedControl);
							}
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Get all the detail page records associativew with the service request
		/// </summary>
		/// <param name="oSRDetailCol">Service request custom pages</param>
		private Result GetAllDetailPageRecords(ref IDetailPageCollection oSRDetailCol)
		{
			// Delegates to the request's own GetAllDetailPageRecords. A missing request is treated
			// as an expired session, and the ref argument is left as passed.
			Result res = Result.Success;

			IServiceRequest oServiceRequest = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
			if (oServiceRequest != null)
			{
				res += oServiceRequest.GetAllDetailPageRecords(ref oSRDetailCol);
			}
			else
			{
				res = HandleSessionExpiration();
			}
			return res;
		}
		#endregion
		#region Usage

		/// <summary>
		/// keys[0] is the tab page ID to fill with the usage readings control. The fill command is
		/// queued and its child controls preloaded, and the uccUsageGrid container is then looked
		/// up. The applet chosen for the asset's type is added into that container with the asset
		/// key, the request number and the user's edit rights.
		/// </summary>
		public Result SwapTab_Usage(params object[] keys)
		{
			Result res = Result.Success;

			// Create a swap control for the UsageGrid tab, preload the child controls and then add a CmdFillTab command
			// to load the current usage readings for the asset
			CmdFillTab cmd = new CmdFillTab("tpSRInfoViewer", (string)keys[0],
				PagePath + "/SRInfoViewer_UsageReadings.ascx", true, "");
			res = Page.AddCommand(cmd);

			if (res.IsSuccess)
			{
				res = cmd.PreloadChildControls();
			}

			UserControlContainer ucc = (UserControlContainer)FindControl("uccUsageGrid");
			IServiceRequest sr = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
			// This check comes after the fill command has been added, so a missing request returns
			// through HandleSessionExpiration with that command already queued.
			if (sr == null)
			{
				return HandleSessionExpiration();
			}

			//Load child applet to display usage readings grid
			if (res.IsSuccess && ucc != null)
			{
				bool bEditRights = GetAssetEditRights(sr.Asset);
				string applet = GetUsageReadingsApplet(sr.Asset);
				
				res += AddChildAppletEx(null, applet, ucc.ClientID, null,
					sr.Asset.AssetKey, 1, sr.ServiceRequestNumber, bEditRights);
			}
			return res;
		}

		/// <summary>
		/// Picks the usage applet by asset type. Sewer, stormwater and water meters get the custom
		/// meter applet when the user holds the "Water Meter Management" license, and their
		/// standard meter applet otherwise. Any other type gets the generic asset usage applet; for
		/// example, a water meter with that license gives WMTRReadingsApplet.
		/// </summary>
		private string GetUsageReadingsApplet(Welririx.AssetManagement.IAsset asset)
		{
			//default to Asset Usage Applet in case an unknown asset type is encountered
			string appName = "Welririx.AssetManagement.AssetUsageApplet";
				
			
			//set the applet to be custom for most mater assets
			if (asset.AssetType.AssetType == AssetTypeEnum.Sewer_Meter_SWR)
			{
				if (CurrentUser.HasLicense("Water Meter Management"))
				{
					appName = "Welririx.AssetManagement.SMTRReadingsApplet";
				}
				else
				{
					appName = "Welririx.AssetManagement.SewerMeterReadingsApplet";
				}
			}

			else if (asset.AssetType.AssetType == AssetTypeEnum.Stormwater_Meter_STW)
			{
				if (CurrentUser.HasLicense("Water Meter Management"))
				{
					appName = "Welririx.AssetManagement.STMTReadingsApplet";
				}
				else
				{
					appName = "Welririx.AssetManagement.StormMeterReadingsApplet";
				}
			}
			else if (asset.AssetType.AssetType == AssetTypeEnum.Water_Meter_WTR)
			{
				if (CurrentUser.HasLicense("Water Meter Management"))
				{
					appName = "Welririx.AssetManagement.WMTRReadingsApplet";
				}
				else
				{
					appName = "Welririx.AssetManagement.WaterMeterReadingsApplet";
				}
			}
			else
			{
				appName = "Welririx.AssetManagement.AssetUsageApplet";

			}
			return appName;
		}
		/// <summary>
		/// Returns false at the first failing check, in this order: server license, the request
		/// type's ShowUsageDetails flag, an asset key of 1 or below, usage support on the asset
		/// type, and View access to the asset type. The asset is only read once the license and
		/// request type checks pass.
		/// </summary>
		private bool DisplayUsageReadings(IServiceRequest SR)
		{
			bool bShowUsage = true;

			//if no asset management license purchased return false
			if (!this.CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
				return false;

			//show usage details in service request flag is TRUE
			if (!SR.RequestType.ShowUsageDetails)
				return false;

			//if asset key is null, don't show usage
			if (SR.Asset.AssetKey <= 1)
			{
				return false;
			}

			//Asset does support usage
			if (!SR.Asset.AssetType.DoesSupportUsage())
			{
				return false;
			}

			//Users has access to the asset type
			if (!SR.Asset.AssetType.HasAccess("View"))
			{
				return false;
			}
			return bShowUsage;
		}

		/// <summary>
		/// Edit rights need an asset key above 1 and access to the asset type's EditAccessId. A key
		/// of 1 or below gives false without checking access.
		/// </summary>
		private bool GetAssetEditRights(IAsset asset)
		{
			bool bEditAccess = false;
			
			if (asset.AssetKey > 1)
			{
					bEditAccess = CurrentUser.HasAccess(asset.AssetType.EditAccessId);
			}
			return bEditAccess;
		}
		#endregion
	}
}
