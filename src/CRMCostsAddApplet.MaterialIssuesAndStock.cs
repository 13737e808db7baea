/*
 * Drives the materials-usage part of the costs-add applet. A radio choice switches between
 * stock-issue mode and direct-shipment mode, enabling and clearing controls to match. When a usage
 * row is added, the rule loads the issue transaction's area, location, part and stock record, then
 * compares the entered quantity with parts issued minus parts already costed for the loaded
 * service request. Within that limit the row is recorded at once; over it, the user either gets a
 * message or is asked to issue more stock through the inventory transactions applet. The state
 * values saved before that confirmation are read back by its close handler, and the applet's save
 * callback recounts the parts and records the row. Popup handlers for stock area, location and
 * employee fill controls and refresh the unit of issue.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Inventory;

namespace Welririx.CRM
{
	//
	//Public Class
	//
	public partial class CRMCostsAddApplet : VisualApplet
	{
		/// <summary>
		/// Compares the rbIssue value case-insensitively with "TRUE" or "FALSE"; any other text
		/// leaves every control unchanged. Issue mode locks unit cost at 0 and direct shipment at
		/// 1, and enables location and reservation transaction number. The other mode reverses this
		/// and clears location and reservation number.
		/// </summary>
		public Result OnChangeMaterialsType()
		{
			Result l_Result = Result.Success;
			string l_type = GetControlValueContaining("rbIssue").ToString();
			if (l_type.ToUpper() == "TRUE")
			{
				EnableControl(GetDecoratedName("ebUnitCost"), false);
				SetControlAttribute(GetDecoratedName("ebUnitCost"), "Required", false);
				// Unit cost is zeroed at the same time it becomes optional, so a cost typed
				// earlier is not carried into an issued-stock row.
				SetControlValueContaining("ebUnitCost", 0);

				EnableControl(GetDecoratedName("ebLocationName"), true);

				EnableControl(GetDecoratedName("ebDirectShip"), false);
				SetControlAttribute(GetDecoratedName("ebDirectShip"), "Required", false);
				SetControlValueContaining("ebDirectShip", 1);

				IMaterialInspectionCost l_MaterialsInspectionCost = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");
				// Both the disabled direct-ship control and the bound component's
				// DirectShipmentTransaction.TransactionNumber are set to 1, keeping the display
				// and the business object in step.
				l_MaterialsInspectionCost.DirectShipmentTransaction.TransactionNumber = 1;
				EnableControl(GetDecoratedName("ebResTransNumber"), true);
			}
			else if (l_type.ToUpper() == "FALSE")
			{
				EnableControl(GetDecoratedName("ebUnitCost"), true);
				SetControlAttribute(GetDecoratedName("ebUnitCost"), "Required", true);

				EnableControl(GetDecoratedName("ebLocationName"), false);
				SetControlValueContaining("ebLocationName", "");

				EnableControl(GetDecoratedName("ebDirectShip"), true);
				SetControlAttribute(GetDecoratedName("ebDirectShip"), "Required", true);

				EnableControl(GetDecoratedName("ebResTransNumber"), false);
				SetControlValueContaining("ebResTransNumber", "");
			}

			return l_Result;
		}

		/// <summary>
		/// Validation rule for adding a materials usage row. Both branches load lookups onto the
		/// IssueTransaction component, then run page and child-applet validation. Work goes on only
		/// if the combined result is successful with Information severity. If the IssueTransaction
		/// component is not found, nothing happens and Success is returned.
		/// </summary>
		public Result RuleAddMaterialsUsageCheckIssues()
		{
			Result l_Result = Result.Success;

			IIssueTransaction l_Transaction = (IIssueTransaction)CompList.GetByID("IssueTransaction");

			if (l_Transaction != null)
			{
				string l_type = GetControlValueContaining("rbIssue").ToString();
				if (l_type.ToUpper() == "TRUE")
				{
					// IsDeleted is set to 0 before each load so that only non-deleted rows match.
					// The location is tied to the area, and the stock record to area, location and
					// part, so these loads must run in this order.
					l_Transaction.StockArea.IsDeleted = 0;
					// This first load assigns rather than adds, so the result starts from the area
					// load; every later load is accumulated with +=.
					l_Result = l_Transaction.StockArea.Load();

					l_Transaction.StockInformation.StockArea = l_Transaction.StockArea;
					l_Transaction.StockInformation.StockLocation.IsDeleted = 0;
					l_Transaction.StockInformation.StockLocation.StockArea = l_Transaction.StockArea;
					l_Result += l_Transaction.StockInformation.StockLocation.LoadByID();

					l_Transaction.StockInformation.Part.IsDeleted = 0;
					// The stock part number is copied from the transaction's Part, so the stock
					// record lookup uses the part chosen on the form.
					l_Transaction.StockInformation.Part.PartNumber = l_Transaction.Part.PartNumber;
					l_Result += l_Transaction.StockInformation.Part.LoadByID();

					l_Transaction.StockInformation.IsDeleted = 0;
					l_Result += l_Transaction.StockInformation.LoadByID();

					if (ValidatePageControls())
					{
						l_Result += ValidateChildApplets();
						if (l_Result.IsSuccess && l_Result.Severity == ResultSeverity.Information)
						{
							// The loaded transaction is kept in state so
							// OnCheckIssuesAddAdditionalPartsConfirmationClose can retrieve it
							// after the message box round trip.
							this.SaveStateValue("CheckIssuesIssueTransaction", l_Transaction);

							double l_partsIssued = 0;
							double l_numPartsCosted = 0;
							l_Result += GetPartsQuantity(out l_partsIssued, out l_numPartsCosted, false);

							// Uncosted parts are those issued to this service request but not yet
							// recorded as used. For example, 10 issued and 7 costed leaves 3, so
							// entering 5 takes the over-limit path and entering 3 adds the row.
							double l_numUncostedParts = l_partsIssued - l_numPartsCosted;
							double l_quantityUsed = Welririx.Core.Converter.CastToDouble(this.GetControlValue(GetDecoratedName("ebQuantity")));

							if (l_quantityUsed > l_numUncostedParts)
							{
								// Without CreateIssTranAccessID access the user only sees the
								// informational message, and no row is added.
								if (!CurrentUser.HasAccess(CreateIssTranAccessID)) // check for permission of not
								{
									string l_message = "CICostedExceedsUncosted";
									this.LoadLocalString(ref l_message, l_message, new string[] { l_quantityUsed.ToString(), l_numUncostedParts.ToString() });
									l_Result += OpenMessageBox(l_message);
								}
								else
								{
									double l_quantityIssued = Welririx.Core.Converter.CastToDouble(this.GetControlValue(GetDecoratedName("ebQuantity")));
									// The adjusted quantity is the shortfall to issue. With 5
									// entered and 3 uncosted it is 2, and it is stored in state
									// for the transactions applet call.
									double l_adijustedQuantity = l_quantityIssued - l_numUncostedParts;

									this.SaveStateValue("CheckIssuesIssueTransactionQuantity", l_adijustedQuantity);

									double l_quantityNotCosted = l_quantityUsed - l_numUncostedParts;
									string l_message = "CICostedExceedsIssue";
									this.LoadLocalString(ref l_message, l_message, new string[] { l_quantityUsed.ToString(), l_numUncostedParts.ToString(), l_quantityNotCosted.ToString() });
									// The Yes/No box defaults to Yes. Its close handler receives
									// the pressed button and opens the transactions applet when
									// that value reads as true.
									l_Result += OpenMessageBox(l_message,
										Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.YesNo,
										new Welririx.UI.Web.Events.EventDelegate(this.OnCheckIssuesAddAdditionalPartsConfirmationClose),
										Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.Yes);
								}
							}
							else
							{
								IMaterialInspectionCost l_NewMaterialUsage = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");
								// A quantity within the uncosted amount is recorded at once from
								// the loaded area, location and part, the MaterialsInspectionCost
								// component's comments and the current task key; the grid is then
								// refreshed.
								l_Result += this.AddNewMaterialUsage(l_Transaction.StockArea.StockArea, l_Transaction.StockInformation.StockLocation.LocationName, l_Transaction.StockInformation.Part.PartNumber, l_quantityUsed, l_NewMaterialUsage.Comments, GetCurrentTaskKey());

								l_Result += this.ReloadMaterialsUsageGrid();
							}
						}
					}
				}
				else
				{
					// Direct-shipment branch: only the area and the transaction's own Part are
					// loaded here, with no stock location or stock record lookup.
					l_Transaction.StockArea.IsDeleted = 0;
					l_Result += l_Transaction.StockArea.Load();

					l_Transaction.Part.IsDeleted = 0;
					l_Result += l_Transaction.Part.LoadByID();

					if (ValidatePageControls())
					{
						l_Result += ValidateChildApplets();
						if (l_Result.IsSuccess && l_Result.Severity == ResultSeverity.Information)
						{
							bool isSR = false;
							// The receipt transaction named by the direct-ship control is loaded
							// so its area and part can be compared with those entered.
							l_Transaction.ReceiptTransactionNumber.LoadByKey();
							// The receipt counts as a match only when both the stock area key and
							// the part key equal the form's. Otherwise a validation message is
							// attached to the direct-ship control and nothing is added.
							if (l_Transaction.StockArea.StockAreaKey == l_Transaction.ReceiptTransactionNumber.StockArea.StockAreaKey && 
								l_Transaction.Part.PartKey == l_Transaction.ReceiptTransactionNumber.Part.PartKey)
							{
								isSR = true;
							}

							if (!isSR)
							{
								string l_message = "InvalidDirectShipment";
								this.LoadLocalString(ref l_message, l_message);
								SetValidationMessage(GetDecoratedName("ebDirectShip"), l_message);
							}
							else
							{
								this.SaveStateValue("CheckIssuesIssueTransaction", l_Transaction);

								bool serviceRequestNumberIsSame = false;

								double l_numPartsIssued = 0;
								double l_numPartsCosted = 0;
								// Passing true makes the count come from the receipt transaction
								// and reports whether that receipt belongs to the loaded service
								// request.
								l_Result += GetPartsQuantity(out l_numPartsIssued, out l_numPartsCosted, out serviceRequestNumberIsSame, true);

								double l_numUncostedParts = l_numPartsIssued - l_numPartsCosted;
								double l_quantityUsed = Welririx.Core.Converter.CastToDouble(this.GetControlValue(GetDecoratedName("ebQuantity")));

								if (l_quantityUsed > l_numUncostedParts)
								{
									if (!CurrentUser.HasAccess(CreateIssTranAccessID)) // check for permission of not
									{
										string l_message = "CICostedExceedsUncosted";
										this.LoadLocalString(ref l_message, l_message, new string[] { l_quantityUsed.ToString(), l_numUncostedParts.ToString() });
										l_Result += OpenMessageBox(l_message);
									}
									else
									{
										double l_quantityIssued = Welririx.Core.Converter.CastToDouble(this.GetControlValue(GetDecoratedName("ebQuantity")));
										double l_adijustedQuantity = l_quantityIssued - l_numUncostedParts;

										this.SaveStateValue("CheckIssuesIssueTransactionQuantity", l_adijustedQuantity);

										double l_quantityNotCosted = l_quantityUsed - l_numUncostedParts;
										string l_message = string.Empty;
										// If the receipt belongs to this service request, the
										// over-limit case only shows a message. Otherwise the grid
										// is reloaded and an OK box with the mismatch text is
										// shown. Neither path opens the transactions applet.
										if (serviceRequestNumberIsSame)
										{
											l_message = LoadLocalString("CICostedExceedsUncosted", new string[] { l_quantityUsed.ToString(), l_numUncostedParts.ToString(), l_quantityNotCosted.ToString() });
											l_Result += OpenMessageBox(l_message);
										}
										else
										{
											l_message = LoadLocalString("CICostedSRMismatch", new string[] { });
											l_Result += this.ReloadMaterialsUsageGrid();
											l_Result += OpenMessageBox(l_message, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.OK);
										}
									}
								}
								else
								{
									IMaterialInspectionCost l_MaterialsInspectionCost = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");
									// The row uses the transaction's own Part number rather than
									// the stock record's part, matching what this branch loaded.
									l_Result += this.AddNewMaterialUsage(l_Transaction.StockArea.StockArea, l_Transaction.StockInformation.StockLocation.LocationName, l_Transaction.Part.PartNumber, l_quantityUsed, l_MaterialsInspectionCost.Comments, GetCurrentTaskKey());

									l_Result += this.ReloadMaterialsUsageGrid();
								}
							}
						}
					}
				}
			}
			return l_Result;
		}

		/// <summary>
		/// Overload for callers that do not need the service-request match flag; the flag is
		/// computed and discarded.
		/// </summary>
		public Result GetPartsQuantity(out double numPartsIssued, out double numPartsCosted, bool IsDirectShip)
		{
			bool serviceRequestNumberIsSame = false;
			return GetPartsQuantity(out numPartsIssued, out numPartsCosted, out serviceRequestNumberIsSame, IsDirectShip);
		}

		/// <summary>
		/// Reloads the ServiceRequest component by key and totals issued and costed quantities for
		/// it. Stock mode resolves the stock information key, then sums ActualIssueQuantity over
		/// the matching issues and QuantityUsed over the matching cost rows. Direct-ship mode takes
		/// the single receipt transaction's quantity, but only if it was issued to this request,
		/// and sums cost rows by receipt number, part and request.
		/// </summary>
		public Result GetPartsQuantity(out double numPartsIssued, out double numPartsCosted, out bool serviceRequestNumberIsSame, bool IsDirectShip)
		{
			Result l_Result = Result.Success;
			// The out values are zeroed first, so callers get 0 for both counts when the service
			// request fails to load or a lookup fails.
			numPartsIssued = 0;
			numPartsCosted = 0;
			serviceRequestNumberIsSame = false;
			IServiceRequest l_ServiceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");
			l_Result += l_ServiceRequest.LoadByKey();
			if (l_Result.IsSuccess)
			{
				if (!IsDirectShip)
				{
					int StkKey = 0;
					IIssueTransaction l_IssueTransaction = (IIssueTransaction)CompList.GetByID("IssueTransaction");
					// A failure here, including the "not stored in the location" error, skips both
					// sums and leaves issued and costed at 0.
					l_Result += GetStockInformationKey(l_IssueTransaction.StockArea.StockAreaKey, l_IssueTransaction.StockInformation.StockLocation.StockLocationKey, l_IssueTransaction.StockInformation.Part.PartKey, out StkKey);
					if (l_Result.IsSuccess)
					{
						IIssueTransactionCollection l_Issues = (IIssueTransactionCollection)NewComponent("Welririx.Inventory.IssueTransactionCollection");
						l_Issues.StockInformation = StkKey;
						l_Issues.ServiceRequestNumber = l_ServiceRequest.ServiceRequestNumber;
						l_Result += l_Issues.Load();
						if (l_Result.IsSuccess)
						{
							foreach (IIssueTransaction l_Issue in l_Issues)
							{
								// For example, issues of 4 and 6 give 10 parts issued.
								numPartsIssued = numPartsIssued + l_Issue.ActualIssueQuantity;
							}

							IMaterialInspectionCostCollection l_MaterialInspectionCosts = (IMaterialInspectionCostCollection)NewComponent("Welririx.CRM.MaterialInspectionCostCollection");
							if (l_MaterialInspectionCosts != null)
							{
								l_MaterialInspectionCosts.StockInformation = StkKey;
								l_MaterialInspectionCosts.ServiceRequest = l_ServiceRequest.ServiceRequestNumber;
								l_Result += l_MaterialInspectionCosts.Load();
								if (l_Result.IsSuccess)
								{
									foreach (IMaterialInspectionCost l_MaterialInspectionCost in l_MaterialInspectionCosts)
									{
										numPartsCosted = numPartsCosted + l_MaterialInspectionCost.QuantityUsed;
									}
								}
							}
						}
					}
				}
				else
				{ 
					IIssueTransaction l_IssueTransaction = (IIssueTransaction)CompList.GetByID("IssueTransaction");
					if (l_IssueTransaction != null)
					{
						// A separate IssueTransaction component is loaded from the receipt number,
						// so the form's IssueTransaction component keeps its own values.
						IIssueTransaction l_NewIssueTransaction = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
						l_NewIssueTransaction.TransactionNumber = l_IssueTransaction.ReceiptTransactionNumber.TransactionNumber;
						l_Result = l_NewIssueTransaction.LoadByKey();
						// If the receipt was issued to a different service request, issued stays
						// 0, so any positive quantity entered exceeds the uncosted count.
						if (l_NewIssueTransaction.ServiceRequestNumber.ServiceRequestNumber == l_ServiceRequest.ServiceRequestNumber)
						{
							numPartsIssued = l_NewIssueTransaction.ActualIssueQuantity;
							serviceRequestNumberIsSame = true;
						}

						IMaterialInspectionCostCollection l_MaterialInspectionCosts = (IMaterialInspectionCostCollection)NewComponent("Welririx.CRM.MaterialInspectionCostCollection");
						if (l_MaterialInspectionCosts != null)
						{
							// In this mode cost rows are filtered by direct-shipment transaction,
							// part and service request rather than by stock key.
							l_MaterialInspectionCosts.DirectShipmentTransaction = l_IssueTransaction.ReceiptTransactionNumber.TransactionNumber;
							l_MaterialInspectionCosts.Part = l_IssueTransaction.Part.PartKey;
							l_MaterialInspectionCosts.ServiceRequest = l_ServiceRequest.ServiceRequestNumber;
							l_Result += l_MaterialInspectionCosts.Load();
							if (l_Result.IsSuccess)
							{
								foreach (IMaterialInspectionCost l_MaterialInspectionCost in l_MaterialInspectionCosts)
								{
									numPartsCosted = numPartsCosted + l_MaterialInspectionCost.QuantityUsed;
								}
							}
						}
					}
				}
			}

			return l_Result;
		}

		//para 1 - the value of the button that was pressed
		public Result OnCheckIssuesAddAdditionalPartsConfirmationClose(params object[] p_ButtonPressed)
		{
			// Reads only the first argument, converted from string to boolean. A true value opens
			// the inventory transactions applet with the service request, the stored transaction,
			// this instance id and the stored adjusted quantity, with
			// OnSaveCreateIssueTransactionForm as the save callback. A false value does nothing,
			// and a null argument array only reloads the grid.
			Result l_Result = Result.Success;

			if (p_ButtonPressed != null)
			{
				bool l_ReturnValue = Welririx.Core.Converter.StringToBoolean(Welririx.Core.Converter.CastToString(p_ButtonPressed[0]));
				if (l_ReturnValue == true)
				{
					// Both state values are saved by RuleAddMaterialsUsageCheckIssues before the
					// box opens, so this handler depends on that order.
					IIssueTransaction l_Transaction = (IIssueTransaction)this.GetStateValue("CheckIssuesIssueTransaction");
					double l_adjustedQuantity = Welririx.Core.Converter.CastToDouble(this.GetStateValue("CheckIssuesIssueTransactionQuantity"));

					IServiceRequest l_ServiceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");

					l_Result += CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", new EventDelegate(this.OnSaveCreateIssueTransactionForm), new object[] { l_ServiceRequest, l_Transaction, VContext.InstanceId, l_adjustedQuantity });
				}
			}
			else
			{
				l_Result += ReloadMaterialsUsageGrid();
			}
			return l_Result;
		}

		public Result OnSaveCreateIssueTransactionForm(params object[] objs)
		{
			// Callback after the transactions applet saves. A first argument, if present, is taken
			// as the new stock information key and reloaded onto the IssueTransaction component.
			// Issued and costed counts are then recomputed in stock mode.
			Result l_Result = Result.Success;
			IIssueTransaction l_Transaction = (IIssueTransaction)CompList.GetByID("IssueTransaction");
			if (objs != null && objs.Length > 0)
			{
				l_Transaction.StockInformation.StockInformationKey = Welririx.Core.Converter.CastToInt(objs[0]);
				l_Transaction.StockInformation.LoadByKey();
			}

			double l_partsIssued = 0;
			double l_numPartsCosted = 0;
			l_Result += GetPartsQuantity(out l_partsIssued, out l_numPartsCosted, false);
			// With nothing issued no row is added, but the grid is still reloaded at the end.
			if (l_partsIssued > 0)
			{
				double l_numUncostedParts = l_partsIssued - l_numPartsCosted;
				double l_quantityUsed = Welririx.Core.Converter.CastToDouble(this.GetControlValue(GetDecoratedName("ebQuantity")));

				int StkKey = 0;
				IIssueTransaction l_IssueTransaction = (IIssueTransaction)CompList.GetByID("IssueTransaction");
				l_Result += GetStockInformationKey(l_IssueTransaction.StockArea.StockAreaKey, l_IssueTransaction.StockInformation.StockLocation.StockLocationKey, l_IssueTransaction.StockInformation.Part.PartKey, out StkKey);

				// The row uses the entered quantity when it fits and is otherwise capped at the
				// uncosted count. For example, 5 entered with 4 uncosted records 4.
				if (l_quantityUsed <= l_numUncostedParts)
				{
					IMaterialInspectionCost l_MaterialsInspectionCost = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");
					l_Result += this.AddNewMaterialUsage(l_IssueTransaction.StockArea.StockArea, l_IssueTransaction.StockInformation.StockLocation.LocationName, l_IssueTransaction.StockInformation.Part.PartNumber, l_quantityUsed, l_MaterialsInspectionCost.Comments, GetCurrentTaskKey());
				}
				else
				{
					IMaterialInspectionCost l_MaterialsInspectionCost = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");
					l_Result += this.AddNewMaterialUsage(l_IssueTransaction.StockArea.StockArea, l_IssueTransaction.StockInformation.StockLocation.LocationName, l_IssueTransaction.StockInformation.Part.PartNumber, l_numUncostedParts, l_MaterialsInspectionCost.Comments, GetCurrentTaskKey());
				}
			}

			l_Result += this.ReloadMaterialsUsageGrid();

			return l_Result;
		}

		public Result GetStockInformationKey(int StkArea, int StkLoc, int StkPrt, out int StkKey)
		{
			// Finds a stock information record from area, location and part keys and returns its
			// key through StkKey, or 0 when a load fails or nothing is found. Area, location, part
			// and stock record are loaded in that order because each one is bound to the one
			// before.
			Result l_Result = Result.Success;
			int l_ReturnValue = 0;

			IStockInformation l_StockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, base.CurrentUser);

			if (l_StockInformation != null)
			{
				l_StockInformation.StockArea.StockAreaKey = StkArea;
				l_StockInformation.StockArea.IsDeleted = 0;
				l_Result = l_StockInformation.StockArea.LoadByKey();

				l_StockInformation.StockLocation.StockLocationKey = StkLoc;
				// When StkLoc is 1, the location only gets its key assigned; it is not loaded or
				// tied to the area.
				if (StkLoc != 1)
				{
					l_StockInformation.StockLocation.StockArea = l_StockInformation.StockArea;
					l_StockInformation.StockLocation.IsDeleted = 0;
					l_Result += l_StockInformation.StockLocation.LoadByKey();
				}

				l_StockInformation.Part.PartKey = StkPrt;
				l_StockInformation.Part.IsDeleted = 0;
				l_Result += l_StockInformation.Part.LoadByKey();

				l_StockInformation.IsDeleted = 0;
				l_Result += l_StockInformation.LoadByID();

				if (l_Result.IsSuccess)
				{
					// A successful result with no data found is replaced by an error with a fixed
					// code and message, which stops GetPartsQuantity from summing.
					if (!l_Result.IsNoDataFound)
					{
						l_ReturnValue = l_StockInformation.StockInformationKey;
					}
					else
					{
						l_Result = new Result(67890, ResultSeverity.Error, "This part is not stored in the location specified.");
					}
				}
			}

			StkKey = l_ReturnValue;
			return l_Result;
		}

		public Result RulePopupEmployeeWithJobClass(params object[] info)
		{
			// If the labor cost's job classification has a code, opens the employee-by-job-class
			// popup filtered on that code, with SystemPopupClosed as the callback. Otherwise it
			// falls back to a general employee search on Employee.EmployeeID.
			Result l_Result = Result.Success;
			ILaborInspectionCost l_LaborInspectionCost = (ILaborInspectionCost)CompList.GetByID("LaborInspectionCost");
			if (l_LaborInspectionCost.JobClassification.Code.Length > 0)
			{
				l_Result = CallChildApplet("Welririx.Resources.EmployeeByJobClassPopupApplet", new EventDelegate(this.SystemPopupClosed), new object[] { l_LaborInspectionCost.JobClassification.Code });
			}
			else
			{
				SystemPopupSearch("Welririx.Resources.Employee", "Employee.EmployeeID");
			}
			return l_Result;
		}

		public Result OpenStockAreaPopup()
		{
			string l_StockArea = GetControlValueContaining("ebStockArea").ToString();

			// Passes true and the current stock area to the popup; StockAreaPopupClosed handles
			// the selection.
			return CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", new EventDelegate(this.StockAreaPopupClosed), new object[] { true, l_StockArea });
		}

		public Result StockAreaPopupClosed(params object[] info)
		{
			Result l_Result = Result.Success;
			string stockArea = string.Empty;
			try
			{
				// Only a string first argument counts as a selection, so any other payload leaves
				// the control unchanged. The unit of issue is refreshed from the new area plus the
				// part and location already on the form.
				if (info != null && info.Length > 0 && info[0] is string)
				{
					stockArea = info[0].ToString();
					l_Result += SetControlValue(GetDecoratedName("ebStockArea"), stockArea);
					string PartNumber = this.GetControlValue(GetDecoratedName("ebPartNumber")).ToString();
					string LocName = this.GetControlValue(GetDecoratedName("ebLocationName")).ToString();
					l_Result += SetUnitsOfIssue(PartNumber, stockArea, LocName);
				}
			}
			catch (Exception ex)
			{
				// Exceptions are shown in an error box, and the accumulated result is still
				// returned.
				OpenErrorBox(ex);
			}

			return l_Result;
		}

		public Result SetUnitsOfIssue(string PartNumber, string StkArea, string StkLoc)
		{
			// Sets ebUnitOfIssue to the stock record's issue unit code when all three names are
			// non-empty. If any is null or empty, nothing is loaded and Success is returned.
			// Lookups go by name: part and area first, then the location bound to the area, then
			// the stock record.
			Result l_Result = Result.Success;
			if (PartNumber != null && PartNumber.Length > 0 &&
				StkArea != null && StkArea.Length > 0 &&
				StkLoc != null && StkLoc.Length > 0)
			{
				IStockInformation l_StockInformation = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, base.CurrentUser);
				if (l_StockInformation != null)
				{
					l_StockInformation.Part.PartNumber = PartNumber;
					l_StockInformation.Part.IsDeleted = 0;
					l_Result += l_StockInformation.Part.LoadByID();

					l_StockInformation.StockArea.StockArea = StkArea;
					l_StockInformation.StockArea.IsDeleted = 0;
					l_Result += l_StockInformation.StockArea.LoadByID();

					l_StockInformation.StockLocation.LocationName = StkLoc;
					l_StockInformation.StockLocation.StockArea = l_StockInformation.StockArea;
					l_StockInformation.StockLocation.IsDeleted = 0;
					l_Result += l_StockInformation.StockLocation.LoadByID();

					l_StockInformation.IsDeleted = 0;
					l_Result += l_StockInformation.LoadByID();

					// The control keeps its old value if any of the four loads failed.
					if (l_Result.IsSuccess)
					{
						l_Result += SetControlValue(GetDecoratedName("ebUnitOfIssue"), l_StockInformation.IssueUnitOfMeasure.Code);
					}
				}
			}

			return l_Result;
		}

		public Result OpenLocationPopup()
		{
			Result l_Result = Result.Success;
			try
			{
				string Stockarea = GetControlValue(GetDecoratedName("ebStockArea")).ToString();
				string Part = GetControlValue(GetDecoratedName("ebPartNumber")).ToString();
				string locname = GetControlValue(GetDecoratedName("ebLocationName")).ToString();
				// The current area, location and part are passed with a caption string, in that
				// order, and LocationPopupClosed receives the result.
				l_Result = (CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet",
					new EventDelegate(this.LocationPopupClosed), new object[] { Stockarea, locname,Part, "Stock Location Popup" }));
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return l_Result;
		}

		public Result LocationPopupClosed(params object[] info)
		{
			Result l_Result = Result.Success;
			// Only a GridState with exactly one selected row is accepted; no selection or several
			// selected rows change nothing.
			if ((info != null) && (info.Length > 0) && (info[0] is GridState))
			{
				GridState state = info[0] as GridState;
				if ((state != null) && (state.SelectedRows.Count == 1))
				{
					try
					{
						string area = state.SelectedRows[0].Cells["StockInformation.StockLocation.LocationName"].Value.ToString();
						IIssueTransaction l_Transaction = (IIssueTransaction)CompList.GetByID("IssueTransaction");
						// The location name goes onto the transaction component, while area, part
						// number and description are written to controls. The unit of issue is
						// then refreshed from all three selected values.
						l_Transaction.StockInformation.StockLocation.LocationName = area;
						string StockArea = state.SelectedRows[0].Cells["StockInformation.StockArea.StockArea"].Value.ToString();
						l_Result += SetControlValue(GetDecoratedName("ebStockArea"), StockArea);
						string pn = state.SelectedRows[0].Cells["StockInformation.Part.PartNumber"].Value.ToString();
						l_Result += SetControlValue(GetDecoratedName("ebPartNumber"), pn);
						string dv = state.SelectedRows[0].Cells["StockInformation.Part.Description"].Value.ToString();
						l_Result += SetControlValue(GetDecoratedName("ebPartDescription"), dv);
						l_Result += SetUnitsOfIssue(pn, StockArea, area);
					}
					catch (Exception e)
					{
						OpenErrorBox(e);
					}
				}
			}
			return l_Result;
		}
	}
}
