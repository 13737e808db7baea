/*
 * Shows the resource usage costs of a service request and of the work orders linked to it, each in
 * its own grid with a total box. The service request component is registered in CompList under
 * "ServiceRequest", either by the InitViewEx overload that receives a component or by
 * FillCostSummaryTab. LoadResourceUsage then reads the ResourceUsage configuration, saves the
 * costing method in applet state, fills the request grid and total, and finally calls
 * LoadWorkOrderCosts. Each grid or edit box is written directly when it is a live control;
 * otherwise its stored GridState is found by decorated name, or a CmdSetControlValue command is
 * queued. Deleting works in three steps: GetSelectedKeys reads the selected rows,
 * DeleteSelectedUsageRowsIfAccessAllows checks access and deletes, and OnDeleteSelectedUsage
 * reloads the grid. Handlers that read the "CostingMethod" state value expect LoadResourceUsage to
 * have saved it first.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.Logging;
using Welririx.Core.Business;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using System.Collections.Generic;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.ConfigurationNew.Derived.ResourceUsage;
using Welririx.AssetManagement;
using Welririx.Inventory;
using Welririx.Inventory.Transactions;
using Welririx.WorkManagement;
using Welririx.Contract;

namespace Welririx.CRM
{
	/// <summary>
	///		Shows the resource usage costs of a service request and its work orders.
	/// </summary>
	public class CRMCostsApplet : ContainedVisualApplet
	{
		/// <summary>
		/// Access ID checked in LoadResourceUsage: under the "Auto Record" costing method, a user
		/// without it is not granted the Add button through the Materials menu item.
		/// </summary>
		protected const int CreateIssTranAccessID = 6971;


		protected override string PageUrl
		{
			get
			{
				return base.PagePath + "/SRInfoViewer_ResourceGrid.ascx";
			}
		}

		protected string MenuConfigFile
		{
			get
			{
				return "CRMCosting.config";
			}
		}

		public CRMCostsApplet()
		{
		}

		/// <summary>
		/// Reloads only the service request cost grid. If the plain "gdCostsGrid" control value is
		/// a GridState, it is filled directly. Otherwise every GridState among the stored control
		/// values is scanned, and only the one whose ID is the decorated grid name receives the
		/// data.
		/// </summary>
		protected override Result LoadPrimaryComponent()
		{
			// Starts as NoDataFound, so the method reports that unless a service request is found
			// and its summary result is added with +=.
			Result result = Result.NoDataFound;

			// Get the Grid to reload
			object gs = base.GetControlValue(@"gdCostsGrid");

			// An `is` test is false for null, so a missing control value also takes the
			// enumeration branch below.
			if (gs is Welririx.UI.Web.Controls.GridState)
			{
				IServiceRequest ics = (Welririx.CRM.IServiceRequest)base.CompList.GetByID("ServiceRequest");
				if (ics != null)
				{
					DataSet ds;
					String costingMethod = base.GetStateValue("CostingMethod").ToString();
					result += ics.SummarizeServiceRequestCosts(out ds, costingMethod);

					if (gs != null)
					{
						((Welririx.UI.Web.Controls.GridState)gs).AddData(ds.Tables[0], false);
					}
				}
			}
			else
			{
				// Search the stored control values for the grid states
				// and fill the decorated gdCostsGrid.
				IDictionaryEnumerator objs = base.VContext.ControlValues.GetEnumerator();

				if (objs != null)
				{
					while (objs.MoveNext())
					{
						// The cost summary is run once for each GridState found in the context,
						// even though only the decorated cost grid gets the rows.
						if (objs.Value is Welririx.UI.Web.Controls.GridState)
						{
							Welririx.UI.Web.Controls.GridState grd = objs.Value as Welririx.UI.Web.Controls.GridState;
							IServiceRequest ics = (Welririx.CRM.IServiceRequest)base.CompList.GetByID("ServiceRequest");
							if (ics != null)
							{
								DataSet ds;
								String costingMethod = base.GetStateValue("CostingMethod").ToString();
								result += ics.SummarizeServiceRequestCosts(out ds, costingMethod);

								if (grd != null && grd.ID == ControlDecorator + @"gdCostsGrid")
								{
									grd.AddData(ds.Tables[0], false);
								}
							}
							// Every GridState found is refreshed, not just the cost grid.
							grd.Refresh(true);
						}
					}
				}
			}

			return result;
		}



		/// <summary>
		/// See documentation in Applet.cs for this method
		/// Initialization of the view in case of a contained visual applet.  
		/// </summary>
		/// <param name="key">The key value used to look up the record to be displayed</param>
		public override Result InitViewEx(object key, UserControlContainer ucc)
		{
			return base.InitViewEx(key, ucc);
		}

		/// <summary>
		/// See documentation in Applet.cs for this method
		/// Initialization of the view in case of a contained visual applet.
		/// </summary>
		/// <param name="key">This key is passed into the host container of this Applet.</param>
		/// <param name="id">This is the client id of the host container of this Applet.</param>
		public override Result InitViewEx(object key, string id)
		{
			return base.InitViewEx(key, id);
		}

		/// <summary>
		/// See documentation in Applet.cs for this method.
		/// </summary>
		public override Result InitView()
		{
			return base.InitView();
		}

		/// <summary>
		/// This method is used to load applet when passing component instance.
		/// </summary>
		public Result InitViewEx(object key, string id, object o)
		{
			Result result = Result.Success;

			if (o is IServiceRequest)
			{
				base.CompList.Add((IServiceRequest)o, "ServiceRequest");
			}

			result = base.InitViewEx(key, id);

			return result;
		}

		/// <summary>
		/// The first display fills both the service request grid and, through LoadResourceUsage,
		/// the work order grid.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result = LoadResourceUsage();

			return result;
		}

		/// <summary>
		/// Fills the service request cost grid and the request total, sets the grid's Add button
		/// from configuration and access rights, then loads work order costs if every step so far
		/// succeeded.
		/// </summary>
		public Result LoadResourceUsage()
		{
			Result result = Result.Success;
			Grid grd = (Grid)FindControl(@"gdCostsGrid");
			DataSet outSr;
			// Default used when there is no ResourceUsage config, no service request section, or
			// an empty costing type.
			string costingMethod = "No Checks";
			Double sub = 0;
			string cost;
			bool gridCanAdd = false;

			// Look for the any config elements for the grid's Add button and and the appropriate access point
			Grid g1 = FindControl<Grid>(@"gdCostsGrid");
			if (g1 != null)
			{
				ResourceUsageConfig ruConfig = (ResourceUsageConfig)Core.ServerApplication.ConfigContext.GetConfig(@"ResourceUsage");
				if (ruConfig != null)
				{
					SectionConfigElement sect;

					sect = ruConfig.Config.GetSectionServiceRequest();
					if (sect != null)
					{
						// A null or empty type falls back to "No Checks", so later string
						// comparisons always see a value.
						costingMethod = sect.CostingMethod.Type;						
						if (costingMethod == null || costingMethod == @"")
						{
							costingMethod = "No Checks";
						}
						
						// Saved so that later postback handlers can summarise with the same
						// method: LoadPrimaryComponent, DelegateCostsAdded and the Materials
						// delete. It is saved only when the section exists.
						this.SaveStateValue("CostingMethod", costingMethod);

					}

					// Walk through the menu items section
					if (sect != null)
					{
						// Stops at the first menu item the user can access. For example, if Labor
						// is denied and Materials is allowed, but the method is "Auto Record" and
						// the user lacks CreateIssTranAccessID, Materials is skipped and CanAdd
						// stays false.
						foreach (ItemConfigElement item in sect.Menu.Items)
						{
							// Get the menuItem's name, accessID
							string sectionItemName = item.Name;
							int sectionItemAccessId = item.AccessId;

							if (sectionItemName == @"Materials" && costingMethod == @"Auto Record" && !(CurrentUser.HasAccess(CreateIssTranAccessID)))
							{
								continue;
							}

							// Compare the current user to the access settings.
							// If any one section's Access matches add the Add button. 
							if (CurrentUser.HasAccess(sectionItemAccessId) == true)
							{
								gridCanAdd = true;
								break;
							}
						}
					}

					// Set grid
					g1.CanAdd = gridCanAdd;
				}
			}
			
			// With no registered service request, the grid and total are left untouched, and the
			// work order costs are still loaded.
			IServiceRequest sr = (IServiceRequest)base.CompList.GetByID("ServiceRequest");

			if (sr != null)
			{
				result += sr.SummarizeServiceRequestCosts(out outSr, costingMethod);

				// The grid is not a live control on this request, so its stored GridState is
				// looked up by decorated name instead.
				if (grd == null)
				{
					string dName = base.GetDecoratedName("gdCostsGrid");
					if (dName != null && dName.Length > 0)
					{
						GridState gs = base.GetControlValue(dName) as GridState;
						if (gs != null)
						{
							result+= gs.AddData(outSr.Tables[0], false);
						}
					}
					
				}
				else // !(grd == null)
				{
					result += grd.AddData(outSr.Tables[0], false);
				}

				if (result.IsSuccess)
				{
					for (Int32 i = 0; i < outSr.Tables[0].Rows.Count; i++)
					{
						cost = outSr.Tables[0].Rows[i]["gcSummaryCost"].ToString();
						sub += Convert.ToDouble(cost);
					}
					// A live edit box gets its Text set directly; otherwise a CmdSetControlValue
					// is queued for the decorated name, and nothing is set if that name is empty.
					EditBox eb = (EditBox)base.FindControl(@"ebRequestTotal");
					if (eb == null)
					{
						String ebName = base.GetDecoratedName("ebRequestTotal");
						if (ebName != null && ebName.Length > 0)
						{
							result += base.Page.AddCommand(new CmdSetControlValue(ebName, sub.ToString()));
						}
					}
					else
					{
						eb.Text = sub.ToString();
					}
				}
			}

			if (result.IsSuccess)
			{
				result += LoadWorkOrderCosts();
			}
			return result;
		}

		/// <summary>
		/// Fills the work order cost grid and total for every work order of the registered service
		/// request. Without the "Work Management" server license, both controls are hidden instead.
		/// </summary>
		public Result LoadWorkOrderCosts()
		{
			Result result = Result.Success;
			DataSet outWo1 = null;
			DataSet outTmp = null;
			Grid grd = (Grid)FindControl(@"gdWOCostsGrid");
			EditBox eb = (EditBox)base.FindControl(@"ebWOTotal");
			string costingMethod = "No Checks";
			Double sub = 0;

			if (CurrentUser.HasPurchasedServerLicense("Work Management"))
			{
				ResourceUsageConfig ruConfig = (ResourceUsageConfig)Core.ServerApplication.ConfigContext.GetConfig(@"ResourceUsage");
				if (ruConfig != null)
				{
					SectionConfigElement sect;

					sect = ruConfig.Config.GetSectionWorkOrder();
					if (sect != null)
					{
						// The work order section has its own costing method; unlike the request
						// one, it is not saved to state.
						costingMethod = sect.CostingMethod.Type;
						if (costingMethod == null || costingMethod == @"")
						{
							costingMethod = "No Checks";
						}
					}
				}
				IServiceRequest sr = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
				IWorkOrderCollection wocoll = Welririx.Core.ServerApplication.NewComponent<IWorkOrderCollection>();
				// The collection is loaded only when a service request is registered; otherwise
				// the null test below skips the work order costs.
				if (sr != null)
				{
					// The collection is filtered by the request number before Load; the later
					// condition re-checks sr so that an unfiltered collection is never summarised.
					wocoll.ServiceRequest = sr.ServiceRequestNumber;
					result += wocoll.Load();
				}

				if (sr != null && wocoll != null && result.IsSuccess)
				{
					// outWo1 is passed by ref to each summary. The first work order's table
					// becomes outTmp, and each later one is merged into it, so the grid shows all
					// work orders in one table.
					bool firstLoop = false;

					foreach (IWorkOrder wo in wocoll)
					{
						result += wo.SummarizeWorkManagementCosts(ref outWo1, costingMethod);
							
						if (result.IsSuccess)
						{
							if (!firstLoop)
							{
								outTmp = outWo1;
							}
							else
							{
								outTmp.Merge(outWo1);
							}

							// One slot for each of the eight actual cost categories; each getter
							// writes into its own slot by ref.
							double[] CostsArray = new double[8];

							result += wo.GetActualContractorCosts(ref CostsArray[0]);
							result += wo.GetActualExtraItemCosts(ref CostsArray[1]);
							result += wo.GetActualFleetEquipmentCosts(ref CostsArray[2]);
							result += wo.GetActualLaborCosts(ref CostsArray[3]);
							result += wo.GetActualMaterialCosts(ref CostsArray[4]);
							result += wo.GetActualPlantEquipmentCosts(ref CostsArray[5]);
							result += wo.GetActualToolCosts(ref CostsArray[6]);
							result += wo.GetActualVehicleCosts(ref CostsArray[7]);

							if (result.IsSuccess)
							{
								// The total comes from these actual-cost getters, not from the
								// grid table. For example, labor 100 and material 40 on one work
								// order add 140 to sub.
								for (int o = 0; o < 8; o++)
								{
									if (CostsArray[o] != 0)
									{
										sub += Converter.CastToDouble(CostsArray[o]);
									}
								}
							}
						}
						firstLoop = true;
					}

					if (result.IsSuccess)
					{
						// With a live grid and no work orders (outTmp null), the grid is left as
						// it was. The stored-state path below clears and refreshes it instead.
						if (grd != null && outTmp != null)
						{
							result += grd.AddData(outTmp.Tables[0]);
						}
						else if (grd == null)
						{
							string dName = base.GetDecoratedName("gdWOCostsGrid");
							if (dName != null && dName.Length > 0)
							{
								GridState gs = base.GetControlValue(dName) as GridState;
								if (gs != null)
								{
									if (outTmp != null)
									{
										result += gs.AddData(outTmp.Tables[0]);
									}
									else
									{
										result += gs.ClearData();
										result += gs.Refresh(true);
									}
								}
							}
						}
					}

					if (result.IsSuccess)
					{
						// Same total pattern as the request total: set the live box, or queue a
						// command for the decorated name.
						if (eb == null)
						{
							string ebName = base.GetDecoratedName("ebWOTotal");
							if (ebName != null && ebName.Length > 0)
							{
								result += base.Page.AddCommand(new CmdSetControlValue(ebName, sub.ToString()));
							}
						}
						else
						{
							eb.Text = sub.ToString();
						}
					}
				}
			}
			else
			{
				if (eb != null)
				{
					eb.Visible = false;
				}
				if (grd != null)
				{
					grd.Visible = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Opens CRMCostsAddApplet with arguments { true, sr }; DelegateCostsAdded runs when that
		/// child applet returns.
		/// </summary>
		public Result EventAddCost(params object[] keys)
		{
			Result result = Result.Success;
			IServiceRequest sr = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
			result = base.CallChildApplet(@"Welririx.CRM.CRMCostsAddApplet", new EventDelegate(DelegateCostsAdded), new Object[] { true, sr });
			return result;
		}

		/// <summary>
		/// Callback after costs are added: re-summarises the request costs into the stored
		/// GridState under the decorated grid name and recomputes the request total the same way
		/// LoadResourceUsage does. Work order costs are not reloaded here.
		/// </summary>
		public Result DelegateCostsAdded(params object[] keys)
		{
			Result result = Result.Success;
			IServiceRequest sr = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
			GridState grd = (GridState)base.GetControlValue(GetDecoratedName(@"gdCostsGrid"));
			Double sub = 0;

			if (sr != null && grd != null)
			{
				DataSet outSr = null;
				String costingMethod = base.GetStateValue("CostingMethod").ToString();
				result += sr.SummarizeServiceRequestCosts(out outSr, costingMethod);
				// The result of AddData is not added to result, so only the summary call decides
				// whether the total is recalculated.
				grd.AddData(outSr.Tables[0], false);

				if (result.IsSuccess)
				{
					string cost;

					for (Int32 i = 0; i < outSr.Tables[0].Rows.Count; i++)
					{
						cost = outSr.Tables[0].Rows[i][@"gcSummaryCost"].ToString();
						sub += Convert.ToDouble(cost);
					}
					EditBox eb = (EditBox)base.FindControl(@"ebRequestTotal");
					if (eb == null)
					{
						String ebName = base.GetDecoratedName(@"ebRequestTotal");
						if (ebName != null && ebName.Length > 0)
						{
							result += base.Page.AddCommand(new CmdSetControlValue(ebName, sub.ToString()));
						}
					}
					else
					{
						eb.Text = sub.ToString();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// keys[0] is the tab ID for CmdFillTab. A fresh ServiceRequest component is registered on
		/// each call, and when a second key is present it is unboxed as an int request number and
		/// the request is loaded by key.
		/// </summary>
		public Result FillCostSummaryTab(params object[] keys)
		{
			Result result = Result.Success;
			CmdFillTab tab = new CmdFillTab(base.VContext.SourceID, (string)keys[0], base.PagePath + "/SRInfoViewer_ResourceUsage.ascx", false, "");
			base.CompList.Add(base.NewComponent(@"Welririx.CRM.ServiceRequest", base.CurrentUser), @"ServiceRequest");
			IServiceRequest sr = (IServiceRequest)base.CompList.GetByID(@"ServiceRequest");

			// Load the service request object when loading Resource Usage from
			// somewhere other than the full SR form
			if (keys.Length > 1)
			{
				sr.ServiceRequestNumber = (int)keys[1];
				result = sr.LoadByKey();
			}

			result = base.Page.AddCommand(tab);

			if (result.IsSuccess)
			{
				// The tab's child controls are preloaded so that "uccCostsGrid" can be found below
				// and host a child CRMCostsApplet.
				result = tab.PreloadChildControls();
			}

			UserControlContainer uc_gd = (UserControlContainer)base.FindControl(@"uccCostsGrid");
			if (sr != null)
			{
				// Embeds another CRMCostsApplet in the container's client ID, passing the service
				// request in the object array.
				result += base.AddChildAppletEx(null, @"Welririx.CRM.CRMCostsApplet", uc_gd.ClientID, null, new object[] { sr });
			}

			if (result.IsSuccess)
			{
				result += LoadWorkOrderCosts();
			}

			return result;
		}

		/// <summary>
		/// Maps FileName against the server, then opens it read-only with FileShare.ReadWrite so
		/// other readers and writers are not blocked. XmlResolver is null, so external resources
		/// are not resolved while loading. Error codes: 46000 for a parse failure, 46001 for an
		/// open or other failure, 46002 for a missing file.
		/// </summary>
		private Result LoadXMLDomFromFile(string FileName, ref XmlDocument OutDoc)
		{
			Result result = Result.Success;
			// OutDoc is reset first, but after a parse error it still holds a new, non-null
			// XmlDocument, so callers must test the result rather than OutDoc.
			OutDoc = null;

			// READ XML BLOCK FROM FILE
			string FullFileName = Page.Server.MapPath(FileName);

			if (File.Exists(FullFileName))
			{
				try
				{
					FileStream fs = null;
					fs = new FileStream(FullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					try
					{
						//Read the DOM
						OutDoc = new XmlDocument();
						OutDoc.XmlResolver = null;
						OutDoc.Load(fs);
					}
					catch (XmlException e)
					{
						result = new Result(46000L, ResultSeverity.Error, "Menu configuration error: Failed to parse xml from " + FullFileName + " ." + e.Message, e);
					}

					fs.Close();
				}
				catch (Exception e)
				{
					result = new Result(46001L, ResultSeverity.Error, "Menu configuration error: Failed to open " + FullFileName + " ." + e.Message, e);
				}
			}
			else
			{
				result = new Result(46002L, ResultSeverity.Error, "Menu configuration error: File " + FullFileName + " not found.");
			}

			return result;
		}

		/// <summary>
		/// <see cref="Applet.CleanUpStateSettings">Applet.CleanUpStateSettings</see>
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.ClearStateValue(@"CostingMethod");

			base.CleanUpStateSettings();
		}

		/// <summary>
		/// Clears selections on the stored cost grid state found by its decorated name and
		/// refreshes it; nothing happens if no such state exists.
		/// </summary>
		public void ClearResourceUsageGridSelections()
		{
			Welririx.UI.Web.Controls.GridState g1 = (GridState)GetControlValContaining(GetDecoratedName("gdCostsGrid"));

			if (g1 != null)
			{
				g1.ClearSelections();
				g1.Refresh(true);
			}
		}

		/// <summary>
		/// Returns one key per selected row, taken from the cell bound to "gcSummarySROrdinal". A
		/// row without that cell leaves a null slot, and the method returns null when nothing is
		/// selected.
		/// </summary>
		private string[] GetSelectedKeys()
		{
			string[] Keys = null;

			int i = 0;

			string dName = base.GetDecoratedName("gdCostsGrid");
			if (dName != null)
			{
				GridState gs = base.GetControlValue(dName) as GridState;
				if (gs != null && gs.SelectedRows.Count > 0)
				{
					Keys = new string[gs.SelectedRows.Count];
					foreach (GridState.GridRow gr in gs.SelectedRows)
					{
						foreach (GridState.GridCell gc in gr.Cells)
						{
							if (gc.Column.ID != null && gc.Column.Bind.CompareTo("gcSummarySROrdinal") == 0)
							{
								Keys[i] = gc.Value.ToString();
								break;
							}
						}
						i++;
					}
				}
			}

			return Keys;
		}

		/// <summary>
		/// Each key is a one-letter cost type followed by an integer ID, such as "L42": type "L",
		/// ID 42. Each cost is loaded by key, and access is chosen between a specific-entity path
		/// and a generic-type path. Any denied type's display name is added to errorList, where the
		/// HashSet keeps each name once. Letters without a case are skipped.
		/// </summary>
		public Result DeleteSelectedUsageRowsIfAccessAllows(ref string[] selectedRowsKeys, ref HashSet<string> errorList, out bool atLeastOneRowWasDeleted, out bool atLeastOneDeleteWasNotAllowed)
		{
			Result result = Result.Success;

			atLeastOneRowWasDeleted = false;
			atLeastOneDeleteWasNotAllowed = false;

			if (selectedRowsKeys != null && selectedRowsKeys.Length > 0)
			{
				for (int i = 0; i < selectedRowsKeys.Length; i++)
				{
					// Type is the first character
					string type = string.Copy(selectedRowsKeys[i].Substring(0, 1));
					// int.Parse throws a FormatException if the text after the type letter is not
					// an integer.
					int id = int.Parse(selectedRowsKeys[i].Substring(1));

					IComponent costComponent = null;
					bool userCanDelete = false;
					switch (type)
					{
						case "C":
							bool cntrAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Contractor", "Delete" });
							bool seCntrAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Service Contract", "Delete" });

							costComponent = NewComponent<IContractorInspectionCost>();
							((IContractorInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								// A ContractKey above 1 uses the Service Contract delete right and
								// label; otherwise the Contractor ones are used.
								userCanDelete = ((IContractorInspectionCost)costComponent).Contract.ContractKey > 1 ? seCntrAccess : cntrAccess;
								string componentName = ((IContractorInspectionCost)costComponent).Contract.ContractKey > 1 ? LoadLocalString("ResourceUsageTypeServiceContract", typeof(CRMCostsApplet)) : LoadLocalString("ResourceUsageTypeContractor", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "L":
							bool employeeAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Labor", "Delete" });
							bool jobclassAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Job Class", "Delete" });

							costComponent = NewComponent<ILaborInspectionCost>();
							((ILaborInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								// A non-empty employee name uses the Labor right and label; an
								// empty one uses Job Class.
								userCanDelete = ((ILaborInspectionCost)costComponent).Employee.Name != "" ? employeeAccess : jobclassAccess;
								string componentName = ((ILaborInspectionCost)costComponent).Employee.Name != "" ? LoadLocalString("ResourceUsageTypeLabor", typeof(CRMCostsApplet)) : LoadLocalString("ResourceUsageTypeJobClass", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "F":
							bool fEquipAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Fleet Equipment", "Delete" });
							bool fEquipTypeAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Fleet Equipment Type", "Delete" });

							costComponent = NewComponent<IFleetEquipmentInspectionCost>();
							((IFleetEquipmentInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								// An equipment AssetKey above 1 uses the Fleet Equipment right;
								// otherwise the Fleet Equipment Type right is used.
								userCanDelete = ((IFleetEquipmentInspectionCost)costComponent).EquipmentUnit.AssetKey > 1 ? fEquipAccess : fEquipTypeAccess;
								string componentName = ((IFleetEquipmentInspectionCost)costComponent).EquipmentUnit.AssetKey > 1 ? LoadLocalString("ResourceUsageTypeFleetEquipment", typeof(CRMCostsApplet)) : LoadLocalString("ResourceUsageTypeFleetEquipmentType", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "P":
							bool pEquipAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Plant Equipment", "Delete" });
							bool pEquipTypeAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Plant Equipment Type", "Delete" });

							costComponent = NewComponent<IPlantEquipmentInspectionCost>();
							((IPlantEquipmentInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								// Same rule as fleet equipment: an AssetKey above 1 uses the Plant
								// Equipment right, otherwise Plant Equipment Type.
								userCanDelete = ((IPlantEquipmentInspectionCost)costComponent).EquipmentUnit.AssetKey > 1 ? pEquipAccess : pEquipTypeAccess;
								string componentName = ((IPlantEquipmentInspectionCost)costComponent).EquipmentUnit.AssetKey > 1 ? LoadLocalString("ResourceUsageTypePlantEquipment", typeof(CRMCostsApplet)) : LoadLocalString("ResourceUsageTypePlantEquipmentType", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "M":
							bool matlAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Materials", "Delete" });

							costComponent = NewComponent<IMaterialInspectionCost>();
							((IMaterialInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								userCanDelete = matlAccess;
								string componentName = LoadLocalString("ResourceUsageTypeMaterials", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									// Under "No Checks" the material cost is deleted directly. Any
									// other method opens TransactionsApplet with the cost
									// component and this context's instance ID, and
									// OnSaveReturnFromIssueForm reloads the grid when it returns.
									string costingMethod = base.GetStateValue("CostingMethod").ToString();

									if (costingMethod == "No Checks")
									{
										result += costComponent.Delete();
									}
									else
									{
										result += base.CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", new EventDelegate(OnSaveReturnFromIssueForm), costComponent, ((Welririx.Core.Context)this.VContext).InstanceId);
									}

									atLeastOneRowWasDeleted = true; // they see the form no matter what
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "X":
							bool xItemAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Extra Item", "Delete" });

							costComponent = NewComponent<IExtraItemInspectionCost>();
							((IExtraItemInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								userCanDelete = xItemAccess;
								string componentName = LoadLocalString("ResourceUsageTypeExtraItem", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "T":
							bool toolAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Tool", "Delete" });

							costComponent = NewComponent<IToolInspectionCost>();
							((IToolInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								userCanDelete = toolAccess;
								string componentName = LoadLocalString("ResourceUsageTypeTool", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
						case "V":
							bool vehicleAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Vehicle", "Delete" });
							bool vehicleTypeAccess = CurrentUser.HasAccess(new String[] { "CRM", "Customer Service", "Service Requests", "View Service Request", "Resource Usage", "Vehicle Type", "Delete" });

							costComponent = NewComponent<IVehicleInspectionCost>();
							((IVehicleInspectionCost)costComponent).CostKey = id;
							result += costComponent.LoadByKey();

							if (result.IsSuccess)
							{
								// A vehicle AssetKey above 1 uses the Vehicle right; otherwise the
								// Vehicle Type right is used.
								userCanDelete = ((IVehicleInspectionCost)costComponent).Vehicle.AssetKey > 1 ? vehicleAccess : vehicleTypeAccess;
								string componentName = ((IVehicleInspectionCost)costComponent).Vehicle.AssetKey > 1 ? LoadLocalString("ResourceUsageTypeVehicle", typeof(CRMCostsApplet)) : LoadLocalString("ResourceUsageTypeVehicleType", typeof(CRMCostsApplet));

								if (userCanDelete)
								{
									result += costComponent.Delete();

									atLeastOneRowWasDeleted = true;
								}
								else
								{
									errorList.Add(componentName);
									atLeastOneDeleteWasNotAllowed = true;
								}
							}
							break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Handler for deleting the selected usage rows: collects the keys, deletes what the user
		/// may delete, then reloads the grid and reports denied types in one message box.
		/// </summary>
		public Result OnDeleteSelectedUsage()
		{
			Result result = Result.Success;

			bool atLeastOneRowWasDeleted = false;
			bool atLeastOneDeleteWasNotAllowed = false;
			HashSet<string> errorList = new HashSet<string>();

			// Look over the selected row keys and delete if user has access
			String[] selectedRowsKeys = GetSelectedKeys();

			// Now that we have our keys lets try to delete each one
			result = DeleteSelectedUsageRowsIfAccessAllows(ref selectedRowsKeys, ref errorList, out atLeastOneRowWasDeleted, out atLeastOneDeleteWasNotAllowed);

			if (result.IsSuccess)
			{
				if (atLeastOneRowWasDeleted)
				{
					// The grid and its total are reloaded only when something was deleted or the
					// issue form was opened. Selections are cleared afterwards so stale keys are not
					// sent again on the next delete.
					LoadResourceUsage();
					// Selections are cleared after the reload so that the same keys are not reused
					// by the next delete.
					ClearResourceUsageGridSelections();
				}

				if (atLeastOneDeleteWasNotAllowed)
				{
					// Denied type names are joined with ", ". For example, Labor and Tool become
					// "Labor, Tool", which fills the localised message's placeholder.
					String[] errorArray = new String[errorList.Count];
					errorList.CopyTo(errorArray);
					base.OpenMessageBox(LoadLocalString("ResourceUsageTypeInsufficientAccessRights", typeof(CRMCostsApplet), new String[] { String.Join(", ", errorArray) }));
				}
			}

			return result;
		}

		/// <summary>
		/// Reloads only the service request cost grid through LoadPrimaryComponent; the request
		/// total and the work order costs are not recalculated here.
		/// </summary>
		public Result OnSaveReturnFromIssueForm(params object[] objs)
		{
			Result result = Result.Success;

			result = LoadPrimaryComponent();

			return result;
		}
	}
}
