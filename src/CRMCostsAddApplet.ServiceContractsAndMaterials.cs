/*
 * Rule handlers for the CRM costs applet that edit contractor service-contract costs and record
 * material usage. A service-contract edit reads an updated row of the professional-usage grid and
 * loads the stored cost. It saves the change inside a named transaction only if a service-contract
 * rate covers the quantity, the charge period and the total cost. Line items are found either
 * through a popup, whose callback writes the chosen contract, contractor and line item onto the
 * ContractorInspectionCost component, or by matching the typed contract fields against every line
 * item. Material usage is added as a stock issue or as a direct delivery (a receipt followed by an
 * issue), chosen by a radio button, after field and page validation.
 */
using System;
using System.Data.SqlClient;

using Welririx.Core;
using Welririx.Core.Authentication;
using Welririx.Core.Business;
using Welririx.Core.Business.SqlDB;
using Welririx.Core.Utils;
using Welririx.Currency;
using Welririx.Foundation;
using Welririx.Contract;
using Welririx.FinancialCodes;
using Welririx.Process;
using Welririx.Reporting;
using Welririx.Resources;
using Welririx.Results;
using Welririx.SIU;
using Welririx.Workflow;
using Welririx.Inventory;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	///	Class: CRMCostsAddApplet
	///	Base Class: VisualApplet
	/// </summary>
	public partial class CRMCostsAddApplet : Welririx.UI.Web.VisualApplet
	{
		#region Rule Methods
		/// <summary>
		/// Will update Service Contract Cost
		/// </summary>
		public Result OnUpdateServiceContract()
		{
			Result result = Result.Success;

			string gridPUName = GetDecoratedName("gridProfessionalUsage");
			GridState gsMaterialsUsage = (GridState) GetControlValueContaining(gridPUName);
			if ( gsMaterialsUsage != null)
			{
				// Only the first updated row is processed, so an edit that changed several rows
				// saves just that one.
				if ( gsMaterialsUsage.UpdatedRows.Count > 0 )
				{
					IContractorInspectionCost materialCost = (IContractorInspectionCost) NewComponent("Welririx.CRM.ContractorInspectionCost");
					// The hidden gcCostKey cell identifies the stored cost. Loading it brings in
					// its contract, contractor contact and line item, which the rate lookup below
					// depends on.
					materialCost.CostKey = Converter.CastToInt(gsMaterialsUsage.UpdatedRows[0].Cells["gcCostKey"].Value);
					result += materialCost.LoadByKey();
					
					// Quantity and rate come from the edited cells, not from the stored cost. The
					// quantity becomes HoursWorked only once a matching rate is found.
					double qty = Converter.CastToDouble(gsMaterialsUsage.UpdatedRows[0].Cells["gcUsage"].Value);
					decimal rate = Converter.ConvertToDecimal(gsMaterialsUsage.UpdatedRows[0].Cells["gcRate"].Value);

					// DateTime.Parse throws if the cell text is not a recognisable date, and this
					// happens before the load result is checked.
					materialCost.ChargeDateTimeStart = DateTime.Parse(gsMaterialsUsage.UpdatedRows[0].Cells["gcChargeFrom"].Value.ToString());
					materialCost.ChargeDateTimeEnd = DateTime.Parse(gsMaterialsUsage.UpdatedRows[0].Cells["gcChargeTo"].Value.ToString());

					// If the cost could not be loaded, no field is changed and the failed result
					// is returned without a message.
					if ( result.IsSuccess )
					{
						string destBudgetNumber = gsMaterialsUsage.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
						string sourceBudgetNumber = gsMaterialsUsage.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();

                        //Destination Budget Number
                        materialCost.DestinationBudgetKey.Code = destBudgetNumber; 

                        //Source Budget Number
                        materialCost.SourceBudgetKey.Code = sourceBudgetNumber;

						materialCost.Comments = gsMaterialsUsage.UpdatedRows[0].Cells["gcComments"].Value.ToString();

						// find rate within column
						IServiceContractRateCollection rateCol = ServerApplication.NewComponent("Welririx.Contract.ServiceContractRateCollection", this.CurrentUser) as IServiceContractRateCollection;
						// The rate collection is filtered by the cost's contract, contractor
						// contact and line item. Only rates agreed for that exact combination are
						// considered.
						rateCol.Contract = materialCost.Contract.ContractKey;
						rateCol.ContractorContact = materialCost.ContractorContact.IdentityKey;
						rateCol.ContractLineItem = materialCost.ContractLineItem.ContractLineItemKey;

						result += rateCol.Load();
						
						// With no rates for the combination, the NoRatesEdit message box is shown
						// and nothing is saved.
						if ( rateCol.Count > 0 )
						{
							bool validQty = false;
							bool validEffDate = false;
							// This first pass only asks whether any rate's approved quantity range
							// contains the quantity, inclusive at both ends. For example, a
							// quantity of 8 passes a rate with range 1 to 10 but not one with
							// range 10 to 20.
							foreach( IServiceContractRate sCR in rateCol) 
							{
                                if (sCR.ApprovedMinimumQuantity <= qty && sCR.ApprovedMaximumQuantity >= qty)
								{
									validQty = true;
                                    break;
								}
							}

							if (!validQty)
							{
								string validationMessage = LoadLocalString("MinMaxApprovedQty");
								result += SetValidationMessage(gridPUName + "!gcUsage", validationMessage);
								return result;
							}

							// This second pass takes the first rate that covers the quantity and
							// whose effective and expiry dates enclose both the charge start and
							// the charge end. Every branch after a date match ends in break, so at
							// most one rate is applied.
							foreach( IServiceContractRate sCR in rateCol) 
							{
								bool found = false;				
								if (sCR.ApprovedMinimumQuantity <= qty && sCR.ApprovedMaximumQuantity >= qty)
								{
									materialCost.HoursWorked = qty;

									// A date equal to NullDefault.DateTimeDefault counts as unset
									// and never excludes a rate. A rate that expired before the
									// start day, or takes effect after the start, is skipped.
									if (sCR.ExpireDate != NullDefault.DateTimeDefault && sCR.ExpireDate.Date < materialCost.ChargeDateTimeStart.Date)

                                            continue;
											
									if (sCR.EffectiveDate != NullDefault.DateTimeDefault && sCR.EffectiveDate.Date > materialCost.ChargeDateTimeStart)
                                            continue;
											
											
									// The end-date checks skip a rate that expires before the
									// charge end day, or that takes effect after the end. The
									// second check applies only when an end date is set.
									if (sCR.ExpireDate != NullDefault.DateTimeDefault && sCR.ExpireDate.Date < materialCost.ChargeDateTimeEnd.Date)
                                            continue;

									if (sCR.EffectiveDate != NullDefault.DateTimeDefault)
                                    {
										if (sCR.EffectiveDate.Date > materialCost.ChargeDateTimeEnd && materialCost.ChargeDateTimeEnd != NullDefault.DateTimeDefault )
                                            continue;
                                    }


									// Reaching this point means an in-date rate exists. The
									// NoEffectiveRate message below is then suppressed even if the
									// rate or cost checks that follow fail.
									validEffDate = true;
									found = true;
									
									// For a variable-rate line item, the entered rate is stored if
									// it lies within the line item's MinimumRate and MaximumRate,
									// inclusive. For example, with limits 50 to 80, a rate of 75
									// is stored, while 90 posts a validation message on gcRate.
									bool isVariableRate	= materialCost.ContractLineItem.IsVariableRate;
									if(isVariableRate)
									{
										if(rate < materialCost.ContractLineItem.MinimumRate || rate > materialCost.ContractLineItem.MaximumRate)
										{
											found = false;
											// generate error
											string validationMessage = LoadLocalString("MinMaxRate");
											
											result += SetValidationMessage(gridPUName + "!gcRate", validationMessage);
										}
										else
										{
											materialCost.ChargeRate	= rate;
										}
									}
									else if(materialCost.ChargeRate != rate)
									{
										// For a fixed-rate line item, the entered rate must equal
										// the cost's existing ChargeRate. Any change is refused
										// with a validation message on gcRate.
										string operMsg = "NonVariableRate";
										operMsg = LoadLocalString(operMsg);
										result += SetValidationMessage(gridPUName + "!gcRate", operMsg);
										// generate error
										found = false;
									}
									else
									{
										// When the entered rate is unchanged, the charge rate is
										// set from the matched contract rate.
										materialCost.ChargeRate	= sCR.Rate;
									}

									if (!found)
									{
                              
										// A refused rate stops the loop, so no other rate is tried
										// and nothing is saved.
										break;
									}

                                    // The total is HoursWorked times ChargeRate and must lie
                                    // within the rate's approved cost range. For example, 5 hours
                                    // at 20 gives 100, which fails when ApprovedMaximumCost is 80;
                                    // a message box is then shown and nothing is saved.
                                    if ((decimal)materialCost.HoursWorked * materialCost.ChargeRate < sCR.ApprovedMinimumCost ||
                                        (decimal)materialCost.HoursWorked * materialCost.ChargeRate > sCR.ApprovedMaximumCost)
                                    {
                                        string msg = LoadLocalString("MinMaxApprovedCost");
                                        result += OpenMessageBox(msg);
                                        break;
                                    }
                                    else
                                    {
                                        // The update runs inside the UpdateSVCCNTCost transaction.
                                        // A failure to begin it stops before any write, and a
                                        // failed update rolls it back.
                                        result += materialCost.BeginTransaction("UpdateSVCCNTCost");
                                        if (!result.IsSuccess)
                                        {
                                            break;
                                        }
                                        result += materialCost.Update();
                                        if (result.IsSuccess)
                                        {
                                            result += materialCost.CommitTransaction("UpdateSVCCNTCost");
                                            // After the commit, the grid's collection is reloaded
                                            // when it is a cost collection. The grid is then
                                            // refreshed and its edits accepted, so the saved
                                            // values are shown.
                                            if (gsMaterialsUsage.DataSource != null && gsMaterialsUsage.DataSource is IContractorInspectionCostCollection)
                                            {
                                                result += ((IContractorInspectionCostCollection)gsMaterialsUsage.DataSource).Load();
                                            }
                                            result += gsMaterialsUsage.Refresh(true);
                                            result += gsMaterialsUsage.AcceptEdits();
                                            break;
                                        }
                                        else
                                        {
                                            result += materialCost.RollBackTransaction("UpdateSVCCNTCost");
                                            break;
                                        }
                                    }
								}
							}
							

							// This message appears when some rate covered the quantity but none
							// was in force over the charge period.
							if (!validEffDate)
							{
								string msg = LoadLocalString("NoEffectiveRate");
								result += OpenMessageBox(msg);
								return result;
							}
						}
						else
						{
							string msg = LoadLocalString("NoRatesEdit");
							result += OpenMessageBox(msg);
							return result;
						}
					}

				}
			}


			return result;
		}


		/// <summary>
		/// Check cost to see whether it will be editable
		/// </summary>
		public Result OnSelectUpdateContractor()
		{
			// Runs for the row opened for editing. It loads the cost named by the grid's
			// EditorKey; when that cost's contract key is greater than 1, it shows the
			// CannotEditContrCost message and calls AcceptEdits on the grid.
			Result result = Result.Success;
			string gridPUName = GetDecoratedName("gridProfessionalUsage");
			GridState gsMaterialsUsage = (GridState) GetControlValueContaining(gridPUName);
			if (gsMaterialsUsage != null)
			{	
				IContractorInspectionCost cost = (IContractorInspectionCost) NewComponent("Welririx.CRM.ContractorInspectionCost");
				cost.CostKey = Converter.CastToInt(gsMaterialsUsage.EditorKey);
				result += cost.LoadByKey();
				if (cost.Contract.ContractKey > 1)
				{
					string opMsg = LoadLocalString("CannotEditContrCost");
					result += this.OpenMessageBox(opMsg);
					result += gsMaterialsUsage.AcceptEdits();
				}
			}

			return result;
		}

		/// <summary>
		/// Collects the trimmed contract, contractor, section, subsection and reference text boxes.
		/// It opens ContractServicesPopupApplet with them in that order, and
		/// ReturnFromLineItemPopup receives the selection.
		/// </summary>
		public Result OnPopupLineItem()
		{
			Result result = Result.Success;

			string contractNo = "";
			string contractorId = "";
			string section = "";
			string subsection = "";
			string reference = "";
			
			if (GetControlValue(GetDecoratedName("ebContract")).ToString().Trim() != null)
				contractNo = GetControlValue(GetDecoratedName("ebContract")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebContractor")).ToString().Trim() != null)
				contractorId = GetControlValue(GetDecoratedName("ebContractor")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebSection")).ToString().Trim() != null)
				section = GetControlValue(GetDecoratedName("ebSection")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim() != null)
				subsection = GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebReference")).ToString().Trim() != null)
				reference = GetControlValue(GetDecoratedName("ebReference")).ToString().Trim();

			result = CallChildApplet("Welririx.Contract.ContractServicesPopupApplet", 
				new EventDelegate(ReturnFromLineItemPopup), 
				new object[]{contractNo, contractorId, section, subsection, reference}
				);

			return result;
		}

		/// <summary>
		/// Popup callback that expects at least three keys: contract key, contractor id and line
		/// item key, in that order. It writes them onto the ContractorInspectionCost from CompList,
		/// loading the contract and line item by key. With fewer keys the cost is left untouched
		/// and Success is returned.
		/// </summary>
		public Result ReturnFromLineItemPopup(params object[] keys)
		{
			Result result = Result.Success;

			if (keys.Length > 2)
			{
				IContractorInspectionCost cost = (IContractorInspectionCost) CompList.GetByID("ContractorInspectionCost");
				cost.Contract.ContractKey = Converter.CastToInt(keys[0]);
				cost.Contract.LoadByKey();

				cost.ContractorContact.ContractorId = keys[1].ToString();

				cost.ContractLineItem.ContractLineItemKey = Converter.CastToInt(keys[2]);
				cost.ContractLineItem.LoadByKey();
			}

			return result;
		}
    

    
		public Result RuleAddDirectDeliveryUsage()
		{
			Result loResult = Result.Success;
			
			return loResult;
		}


		/// <summary>
		/// This will change the page depending on the costing method set in system settings
		/// </summary>
		public Result SwapCorrectCostNewMaterialsPage()
		{
			Result result = Result.Success;
			
			// The CostingMethod state value picks one of three materials pages by exact,
			// case-sensitive text match.
			string opMsg = GetStateValue("CostingMethod").ToString();

			if (opMsg == "No Checks")
			{
				SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewMaterials.ascx");
			}
			else if (opMsg == "Auto Record")
			{
				// The Auto Record and Check Issues pages also load their grids after the view
				// swap, and a grid load failure is added to the result.
				SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewMaterialsAutoRecord.ascx");

				result += LoadAutoRecordGrid();
			}
			else if (opMsg == "Check Issues")
			{
				SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewMaterialsCheckIssues.ascx");

				result += LoadCheckIssuesGrid();
			}
			else
			{
				// Any other value is substituted into the InvalidCostingFile string and shown in a
				// message box, and the current view stays in place.
				string invalidMsg = "InvalidCostingFile";
				this.LoadLocalString(ref invalidMsg, invalidMsg, new string[]{opMsg});
				result += OpenMessageBox(invalidMsg);
			}

			return result;
		}




		#region IssueTransaction


		///*****************************************************************************************
		/// Add New Materials while applet is set to ALWAYS CHECK ISSUES. This is because an Issue is being done for all entries
		///*****************************************************************************************
		public Result RuleAddMaterialsUsage()
		{
			Result result;
			result = Result.Success;
			
			// The material cost component holds the values bound from the form. Its stock area,
			// location, part, quantity and comments go to AddNewMaterialUsage together with the
			// current task key.
			IMaterialInspectionCost matCost = (IMaterialInspectionCost) CompList.GetByID("MaterialsInspectionCost");
			// validate Page
			if (ValidatePageControls())
			{
				result += ValidateChildApplets();
				// Child applet validation must succeed with Information severity. A success at any
				// other severity adds no usage.
				if (result.IsSuccess && result.Severity == ResultSeverity.Information)
				{
					result = AddNewMaterialUsage(
						matCost.StockInformation.StockArea.StockArea
						, matCost.StockInformation.StockLocation.LocationName
						, matCost.Part.PartNumber
						, matCost.QuantityUsed
						, matCost.Comments
						, GetCurrentTaskKey()
						);

					// On success, the service request's material costs are reloaded and
					// gridMaterialsUsage is updated so the new line appears. Without a
					// ServiceRequest component the grid is left as it is.
					if (result.IsSuccess)
					{
						IServiceRequest sr = (IServiceRequest) CompList.GetByID("ServiceRequest");
						if (sr != null)
						{
							sr.MaterialInspectionCosts.Load();
							
							UpdateCostsGrid("gridMaterialsUsage");
						}
					}
				}
			}
			
			return result;
		}


		/// <summary>
		/// Add new material usage. Issue or Direct Delivery based on reuqest grid radio buttons
		/// </summary>
		public Result RuleAddMaterialsUsageAutoRecord()
		{
			Result result = Result.Success;
			
			// isValid field used to check field validation
			bool isValid = true;
			
			// Get ILaborInspectionCost component in order to get the correct budget numbers to use
			ILaborInspectionCost laborCost = (ILaborInspectionCost) CompList.GetByID("persist");
			
			// Get IIssueTransaction componebt
			IIssueTransaction issue = (IIssueTransaction) CompList.GetByID("IssueTransaction");

			if (issue != null)
			{
				// If Issue selected do this
				string radioButtonVal = GetControlValueContaining("rbIssue").ToString();
				if (radioButtonVal.ToUpper() == "TRUE") 
				{
					issue.StockArea.IsDeleted = 0;
					// The plain assignment starts a fresh result. Each lookup below sets isValid
					// to false and posts its own message instead of returning, so the user sees
					// every invalid field at once.
					result = issue.StockArea.Load();
					// validate that stock area is valid
					if (result.IsNoDataFound)
					{
						isValid = false;
						SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("InvalidStockArea"));
					}
					// validate that the logged in user has access to this stock area
					else if (!issue.StockArea.HasStockAreaAccess())
					{
						isValid = false;
						SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("NoStockAreaAccess"));
					}
					issue.StockInformation.StockArea = issue.StockArea;
					issue.StockInformation.StockLocation.IsDeleted = 0;
					// The location is looked up within the stock area just loaded, so a location
					// name from another area does not match.
					issue.StockInformation.StockLocation.StockArea = issue.StockArea;
					result += issue.StockInformation.StockLocation.LoadByID();
					if (result.IsNoDataFound)
					{
						isValid = false;
						// bring back validation message as location is not valid
						SetValidationMessage(GetDecoratedName("ebLocationName"), LoadLocalString("InvalidLocation"));
					}

					// first validate the part
					issue.StockInformation.Part.IsDeleted = 0;
					issue.StockInformation.Part.PartNumber = (string) issue.Part.PartNumber;
					result += issue.StockInformation.Part.LoadByID();
					if (result.IsNoDataFound)
					{
						isValid = false;
						// bring back validation message as part is not valid
						SetValidationMessage(GetDecoratedName("ebPartNumber"), LoadLocalString("InvalidPart"));
					}
					
					// next validate the partnumber / location combination. Combination must exist in database to
					// ensure that part is stocked at that location
					issue.Part.IsDeleted = 0;
					// Loading StockInformation with both the part and the location set checks that
					// the part is stocked at that location.
					result+= issue.Part.LoadByID();
					issue.StockInformation.IsDeleted = 0;
					result += issue.StockInformation.LoadByID();
					if (result.IsNoDataFound)
					{
						isValid = false;
						// bring back validation message as partnumber and location combination is not valid
						SetValidationMessage(GetDecoratedName("ebPartNumber"), LoadLocalString("InvalidPartLocation"));
					}

					if (isValid)
					{
						// validate page in order to make sure all other input fields are valid
						if (ValidatePageControls())
						{
							result += ValidateChildApplets();
							// Stock is issued only when every field lookup passed, the page
							// controls validate and the child applets report Information severity.
							if (result.IsSuccess && result.Severity == ResultSeverity.Information)
							{
								// Set Issue budget numbers
								issue.SourceBudgetKey.BudgetNumberKey 
									= laborCost.SourceBudgetKey.BudgetNumberKey;
								issue.DestinationBudgetKey.BudgetNumberKey 
									= laborCost.DestinationBudgetKey.BudgetNumberKey;

								// AddIssue and the usage record share the AddIssueTransaction
								// transaction. Either both are committed and the grid reloaded, or
								// the transaction is rolled back.
								result += issue.BeginTransaction("AddIssueTransaction");
								if (result.IsSuccess)
								{
									IServiceRequest servicerequest = (IServiceRequest) CompList.GetByID("ServiceRequest");
									issue.ServiceRequestNumber.ServiceRequestNumber = servicerequest.ServiceRequestNumber;

									// Add the issue
									issue.ProcessCollectionsRecursively = true;
									result += issue.AddIssue(false);
									if (result.IsSuccess)
									{
										// Add new material uasge with detail
										result += AddNewMaterialUsageAutoRecord(issue, null, false);

										if (result.IsSuccess)
										{
											result += issue.CommitTransaction("AddIssueTransaction");
											result += ReloadMaterialsUsageGrid();
										}
										else
										{
											result += issue.RollBackTransaction("AddIssueTransaction");
										}
									}
									else
									{
										result += issue.RollBackTransaction("AddIssueTransaction");
										// After rollback, certain result codes from AddIssue are
										// replaced by a message box: one with the matching local
										// string, or with the result's own description for one
										// code. The message box result becomes the returned
										// result.
										if (result.Code == 67893)
										{
											result = this.OpenMessageBox(LoadLocalString("NotEnoughQty"));
										}
										if (result.Code == 1254996)
										{
											result = this.OpenMessageBox(LoadLocalString("QuantitiesNotMatch"));
										}
										if (result.Code == 1254994)
										{
											result = this.OpenMessageBox(LoadLocalString("TrackedPartsRequired"));
										}
										if (result.Code == 1254990)
										{
											result = this.OpenMessageBox(result.Description);
										}
										if (result.Code == 1256999)
										{
											result = this.OpenMessageBox(LoadLocalString("NoUnitCost"));
										}
									}
								}
								else
								{
									result += issue.RollBackTransaction("AddIssueTransaction");
								}
							}
						}
					}
				}
				// If Direct Delivery selected do this
				else if (radioButtonVal.ToUpper() == "FALSE")
				{
					// Direct delivery validates only the stock area, the user's access to it and
					// the part. No location or stock record is checked.
					issue.StockArea.IsDeleted = 0;
					result = issue.StockArea.Load();

					if (result.IsNoDataFound)
					{
						isValid = false;
						SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("InvalidStockArea"));
					}
					// validate that the logged in user has access to this stock area
					else if (!issue.StockArea.HasStockAreaAccess())
					{
						isValid = false;
						SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("NoStockAreaAccess"));
					}

					// validate that the partnumber exist in the database
					issue.Part.IsDeleted = 0;
					result += issue.Part.LoadByID();
					if (result.IsNoDataFound)
					{
						isValid = false;
						SetValidationMessage(GetDecoratedName("ebPartNumber"), LoadLocalString("InvalidPart"));
					}

					if (isValid)
					{
						// validate page in order to make sure all other input fields are valid
						if (ValidatePageControls())
						{
							result += ValidateChildApplets();
							if (result.IsSuccess && result.Severity == ResultSeverity.Information)
							{
								// The receipt is built from the issue's stock area, part,
								// quantity, transaction details, unit cost and comments, with
								// budget numbers taken from the labour cost.
								IReceiptTransaction receipt = (IReceiptTransaction) NewComponent("Welririx.Inventory.ReceiptTransaction");
								receipt.StockArea = issue.StockArea;
								receipt.Part = issue.Part;
								receipt.Quantity = issue.Quantity;
								receipt.TransactionBy = issue.TransactionBy;
								receipt.TransactionDateTime = issue.TransactionDateTime;
								receipt.TransactionLocation = issue.TransactionLocation;

								receipt.SourceBudgetKey.BudgetNumberKey = laborCost.SourceBudgetKey.BudgetNumberKey;
								receipt.DestinationBudgetKey.BudgetNumberKey = laborCost.DestinationBudgetKey.BudgetNumberKey;
								receipt.UnitCost = issue.UnitCost;
                                receipt.Comments = issue.Comments;

								// The receipt, the issue and the usage record are all saved while
								// the receipt's SaveReceiptTrans transaction is open. Only that
								// transaction is committed or rolled back.
								receipt.BeginTransaction("SaveReceiptTrans");
								receipt.ProcessCollectionsRecursively = true;
							
								result += receipt.AddDirectShipment();

								if (result.IsSuccess)
								{
									IServiceRequest serviceRequest = (IServiceRequest) CompList.GetByID("ServiceRequest");
									issue.ServiceRequestNumber.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;

									issue.ProcessCollectionsRecursively = true;
									issue.ReceiptTransactionNumber.TransactionNumber = receipt.TransactionNumber;

									// Unit cost is spread over the number actually received. For
									// example, a unit cost of 10 for a quantity of 6 with 4
									// received gives an issue unit cost of 15. When nothing was
									// received the issue keeps its own unit cost, which avoids
									// dividing by zero.
									if (receipt.NumberReceived!=0)
									{
										issue.UnitCost = (receipt.UnitCost*(decimal)receipt.Quantity)/(decimal)receipt.NumberReceived;
									}
									// The issue is linked to the receipt through the receipt's
									// transaction number.
									result += issue.AddDirectShipment(receipt.TransactionNumber);

									if (result.IsSuccess)
									{
										// The usage record gets both the issue and the receipt; on
										// success the receipt transaction commits and the
										// materials grid reloads.
										result += AddNewMaterialUsageAutoRecord(issue, receipt, true);
										if (result.IsSuccess)
										{
											result += receipt.CommitTransaction("SaveReceiptTrans");
											result += ReloadMaterialsUsageGrid();
										}
										else
										{
											result += receipt.RollBackTransaction("SaveReceiptTrans");
										}
									}
									else
									{
										result += receipt.RollBackTransaction("SaveReceiptTrans");
									}
								}
								else
								{
									result += receipt.RollBackTransaction("SaveReceiptTrans");
								}
							}
						}
					}
				}
			}

			return result;
		}


        #endregion


		public Result OnChangeServiceContractInfo ()
		{
			// Matches the typed contract, section, subsection and reference against every service
			// contract line item, ignoring case and surrounding spaces. The first match is loaded
			// onto the ContractorInspectionCost component.
			Result result = Result.Success;

			string contractNo = "";
			string contractorId = "";
			string section = "";
			string subsection = "";
			string reference = "";

			bool found = false;
			
			if (GetControlValue(GetDecoratedName("ebContract")).ToString().Trim() != null)
				contractNo = GetControlValue(GetDecoratedName("ebContract")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebContractor")).ToString().Trim() != null)
				contractorId = GetControlValue(GetDecoratedName("ebContractor")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebSection")).ToString().Trim() != null)
				section = GetControlValue(GetDecoratedName("ebSection")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim() != null)
				subsection = GetControlValue(GetDecoratedName("ebSubsection")).ToString().Trim();
			if (GetControlValue(GetDecoratedName("ebReference")).ToString().Trim() != null)
				reference = GetControlValue(GetDecoratedName("ebReference")).ToString().Trim();
			
			// The whole line item collection is loaded and scanned in memory, and the loop stops
			// at the first match.
			IServiceContractLineItemCollection saItemCol = ServerApplication.NewComponent("Welririx.Contract.ServiceContractLineItemCollection", this.CurrentUser) as IServiceContractLineItemCollection;
			saItemCol.Load();
			
			IContractorInspectionCost cost = (IContractorInspectionCost) CompList.GetByID("ContractorInspectionCost"); 
			
			foreach (IServiceContractLineItem line in saItemCol)
			{
				if (line.Contract.ContractID.Trim().ToLower().Equals(contractNo.ToLower())
					&& line.Section.Trim().ToLower().Equals(section.ToLower())
					&& line.Subsection.Trim().ToLower().Equals(subsection.ToLower())
					&& line.Reference.Trim().ToLower().Equals(reference.ToLower()))
				{
					cost.ContractLineItem.ContractLineItemKey = line.ContractLineItemKey;
					cost.ContractLineItem.LoadByKey();
					found = true;
					break;
				}
			}
			
			// With no match the line item is cleared but keeps the typed section, subsection and
			// reference, so those entries stay on the cost.
			if (!found)
			{
				cost.ContractLineItem.Clear();
				cost.ContractLineItem.Section = section;
				cost.ContractLineItem.Subsection = subsection;
				cost.ContractLineItem.Reference = reference;
			}
			
			return result;
		}
		#endregion

    }
}
