/*
 * Records costs against the current service request for four kinds of resource: employee labor,
 * contractor hours, contracted services and materials. The labor, contractor and
 * contracted-services paths share one flow. They validate the charge fields, open a transaction on
 * the ServiceRequest component and fill a ResourceUsageParams. They then hand it to
 * ResourceUsageUtils.ResourceUsageDateAndTimeCosting with a callback that builds and adds one cost
 * record per call. The matching cost list is reloaded on commit, and the outer transaction is
 * rolled back otherwise. Those callbacks copy a template component and take rate and budget keys
 * from the shared "persist" component. Material usage fills the existing MaterialsInspectionCost
 * component directly, picks its rate from the CostingMethod state value and saves it in its own
 * transaction.
 */
namespace Welririx.CRM
{
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Messaging;
    using Welririx.Inventory;
    using Welririx.Resources;
    using Welririx.Security;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Server;
    using Welririx.UI.Web.State;
    using Welririx.WorkManagement;
    using System;
    using System.Web;
    using System.Web.UI;

    public partial class CRMCostsAddApplet : VisualApplet
    {
        // Methods
        private Result AddNewLaborUsage(string employeeID, string jobClassification, double hoursWorked, string comments, int taskKey, DateTime ChargeDate, DateTime ChargeDateEnd, DateTime ChargeTime, DateTime ChargeTimeEnd)
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
            // "persist" holds the values entered for the new cost that every path reads: charge
            // dates, rate, pay type and budget keys. "persist2" holds the charge time range.
            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");
            ILaborInspectionCost baseCostDate = (ILaborInspectionCost)base.CompList.GetByID("persist2");
            // True means the cost may still be saved. Each failed check below sets it to false,
            // and only a true value lets the transaction and costing run.
            bool hasCostErrors = true;

            // An empty employeeID skips the employee lookup and expiry check, so only the
            // charge-field validation gates the save.
            if (employeeID != "")
            {
                IEmployee employee = (IEmployee)base.NewComponent("Welririx.Resources.Employee");
                if (employee != null)
                {
                    employee.EmployeeID = employeeID;
                    res = employee.LoadByID();
                    // A load that succeeds but finds no row is handled like a failed load and
                    // reported as an invalid employee.
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        // The expiry date is compared with the later of the two charge dates. For
                        // example, an expiry on the 10th with ChargeDate on the 8th and
                        // ChargeDateEnd on the 12th is checked against the 12th and rejected. An
                        // employee whose ExpireDate equals NullDefault.DateTimeDefault is never
                        // treated as expired.
                        if (employee.ExpireDate != NullDefault.DateTimeDefault &&
                            employee.ExpireDate < (ChargeDateEnd > ChargeDate ? ChargeDateEnd : ChargeDate))
                        {
                            string errorMsg = "ExpiredEmployee";
                            // The localized text is looked up by key with the employee ID as its
                            // argument, and the key itself serves as the default.
                            base.LoadLocalString(ref errorMsg, errorMsg, new string[] { employeeID });
                            base.OpenMessageBox(errorMsg, CmdShowMessageBox.MessageBoxType.Error);
                            hasCostErrors = false;
                        }
                    }
                    else
                    {
                        string errorMsg = "InvalidEmployee";
                        base.LoadLocalString(ref errorMsg, errorMsg, new string[] { employeeID });
                        base.OpenMessageBox(errorMsg, CmdShowMessageBox.MessageBoxType.Error);
                        hasCostErrors = false;
                    }
                }
            }

            // Validation is combined into res rather than replacing it, so a failed employee load
            // still shows in the returned result. The expired-employee case blocks the save only
            // through hasCostErrors, since its load succeeded.
            res += this.CheckChargeFields(true);
            if (!res.IsSuccess)
            {
                hasCostErrors = false;
            }

            if (hasCostErrors)
            {
                // The outer transaction wraps the whole costing run. It is committed only when
                // every step, including each callback record, succeeds.
                res += serviceRequest.BeginTransaction(CRMCostsAddApplet.CostTransactionName);

                ResourceUsageParams details = new ResourceUsageParams();
                details.EmployeeID = employeeID;
                details.JobClass = jobClassification;
                details.Usage = hoursWorked;
                details.Comments = comments;
                details.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;
                if (res.IsSuccess)
                {
                    // Labor passes the dates and times it was given, while the other two paths
                    // read them from "persist" and "persist2". The utility calls
                    // AddLaborUsageRecord through the AddUsageRecord delegate, and every result it
                    // returns is folded into res.
                    res += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(ChargeDate, ChargeDateEnd, ChargeTime, ChargeTimeEnd, details, new ResourceUsageUtils.AddUsageRecord(this.AddLaborUsageRecord), base.CurrentUser);
                }
                if (res.IsSuccess)
                {
                    res += serviceRequest.CommitTransaction(CostTransactionName);
                    // Reloading LaborInspectionCosts after the commit makes the service request's
                    // list include the records just added.
                    res += serviceRequest.LaborInspectionCosts.Load();
                }
                else
                {
                    res += serviceRequest.RollBackTransaction(CostTransactionName);
                }
            }

            // clear out dates if not being charged
            if ((string)GetStateValue("DateChargeTo") == "No")
                baseCost.ChargeDateTimeEnd = DateTime.MinValue;
            // The state clearing runs whether the save succeeded, was rolled back or was never
            // tried because validation failed.
            if ((string)GetStateValue("TimeCharge") == "No")
            {
                baseCostDate.ChargeDateTimeStart = DateTime.MinValue;
                baseCostDate.ChargeDateTimeEnd = DateTime.MinValue;
            }

            return res;
        }

        /// <summary>
        /// Callback for one labor charge between chargeStart and chargeEnd. It copies the
        /// "LaborInspectionCost" template into a new component, then overlays employee, job class,
        /// comments and service request number from laborParams. Pay type, rate and budget keys
        /// come from "persist". The record is saved in its own "AddLaborCosts" transaction.
        /// </summary>
        private Result AddLaborUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams laborParams)
        {
            Result res = Result.Success;
            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");
            ILaborInspectionCost newbaseCost = (ILaborInspectionCost)base.CompList.GetByID("LaborInspectionCost");

            ILaborInspectionCost persist = (ILaborInspectionCost)base.NewComponent("Welririx.CRM.LaborInspectionCost");
            res += persist.CopyFrom(newbaseCost);


            persist.Employee.EmployeeID = laborParams.EmployeeID;
            persist.JobClassification.Code = laborParams.JobClass;
            persist.Comments = laborParams.Comments;
            persist.PayType.Code = baseCost.PayType.Code;
            persist.ServiceRequest.ServiceRequestNumber = laborParams.ServiceRequestNumber;
            // A budget key is carried over only when its BudgetNumberKey is greater than 1;
            // otherwise the new record's key is null. The same rule applies to the source key
            // below and in every other path.
            persist.DestinationBudgetKey = baseCost.DestinationBudgetKey.BudgetNumberKey > 1 ?
                baseCost.DestinationBudgetKey :
                null;
            persist.SourceBudgetKey = baseCost.SourceBudgetKey.BudgetNumberKey > 1 ?
                baseCost.SourceBudgetKey :
                null;
            persist.Rate =baseCost.Rate;
            res = persist.BeginTransaction("AddLaborCosts");
            persist.ChargeDateTimeStart = chargeStart;
            persist.ChargeDateTimeEnd = chargeEnd;
            // hoursWorked starts as the full usage. When days is above zero, CalculateHoursWorked
            // replaces it through the ref argument using usage, days and percentageHours. With
            // days at zero or below, the full usage is recorded unchanged.
            double hoursWorked = laborParams.Usage;
            if (days > 0)
            {
                res += persist.CalculateHoursWorked(laborParams.Usage, days, percentageHours, ref hoursWorked);
            }
            if (res.IsSuccess)
            {
                persist.HoursWorked = hoursWorked;
                // Add's result replaces res, so only its outcome decides between commit and
                // rollback.
                res = persist.Add();
            }

            if (res.IsSuccess)
            {
                res += persist.CommitTransaction("AddLaborCosts");
            }
            else
            {
                // The rollback's own result is not folded in, so the caller sees the failure that
                // caused it.
                persist.RollBackTransaction("AddLaborCosts");
            }

            return res;
        }


        /// <summary>
        /// Same flow as AddNewLaborUsage, but without an employee check. Dates and times are read
        /// from "persist" and "persist2", each record is built by AddProfessionalUsageRecord, and
        /// ContractorInspectionCosts is reloaded on success.
        /// </summary>
        private Result AddNewProfessionalUsage(string contractorID, double workHours, string comments, int taskKey)
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");
            ILaborInspectionCost baseCostDate = (ILaborInspectionCost)base.CompList.GetByID("persist2");

            // A validation failure skips the transaction entirely, but the date clearing below
            // still runs.
            res = this.CheckChargeFields(true);

            if (res.IsSuccess)
            {
                res += serviceRequest.BeginTransaction(CRMCostsAddApplet.CostTransactionName);

                ResourceUsageParams details = new ResourceUsageParams();
                details.ContractorID = contractorID;
                details.Usage = workHours;
                details.Comments = comments;
                details.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;
                if (res.IsSuccess)
                {
                    res += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(baseCost.ChargeDateTimeStart, baseCost.ChargeDateTimeEnd, baseCostDate.ChargeDateTimeStart, baseCostDate.ChargeDateTimeEnd, details, new ResourceUsageUtils.AddUsageRecord(this.AddProfessionalUsageRecord), base.CurrentUser);
                }
                if (res.IsSuccess)
                {
                    res += serviceRequest.CommitTransaction(CostTransactionName);
                    res += serviceRequest.ContractorInspectionCosts.Load();
                }
                else
                {
                    res += serviceRequest.RollBackTransaction(CostTransactionName);
                }
            }

            // clear out dates if not being charged
            if ((string)GetStateValue("DateChargeTo") == "No")
                baseCost.ChargeDateTimeEnd = DateTime.MinValue;
            if ((string)GetStateValue("TimeCharge") == "No")
            {
                baseCostDate.ChargeDateTimeStart = DateTime.MinValue;
                baseCostDate.ChargeDateTimeEnd = DateTime.MinValue;
            }

            return res;
        }

        /// <summary>
        /// Callback for one contractor charge. It copies the "ContractorInspectionCost" template,
        /// sets contractor, comments and service request, and picks the charge rate. It then
        /// computes hours and total cost before saving in an "AddProCost" transaction.
        /// </summary>
        private Result AddProfessionalUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams proParams)
        {
            Result res = Result.Success;

            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");
            IContractorInspectionCost proBase = (IContractorInspectionCost)base.CompList.GetByID("ContractorInspectionCost");
            IContractorInspectionCost persist = (IContractorInspectionCost)base.NewComponent("Welririx.CRM.ContractorInspectionCost");
            res += persist.CopyFrom(proBase);

            persist.ContractorContact.ContractorId = proParams.ContractorID;
            // Loading the contact by contractor ID makes ContractorRate available for the fallback
            // rate below.
            persist.ContractorContact.LoadByContractorId();
            persist.Comments = proParams.Comments;
            persist.ServiceRequest.ServiceRequestNumber = proParams.ServiceRequestNumber;
            // A non-zero rate entered on "persist" overrides the contractor's own rate. For
            // example, an entered rate of 0 with a contractor rate of 50 gives a charge rate of
            // 50.
            if (baseCost.Rate != (decimal)0)
            {
                persist.ChargeRate = baseCost.Rate;
            }
            else
            {
                persist.ChargeRate = persist.ContractorContact.ContractorRate;
            }
            persist.DestinationBudgetKey = baseCost.DestinationBudgetKey.BudgetNumberKey > 1 ?
                baseCost.DestinationBudgetKey :
                null;
            persist.SourceBudgetKey = baseCost.SourceBudgetKey.BudgetNumberKey > 1 ?
                baseCost.SourceBudgetKey :
                null;
            persist.ChargeDateTimeStart = chargeStart;
            persist.ChargeDateTimeEnd = chargeEnd;
            double hoursWorked = proParams.Usage;
            if (days > 0)
            {
                // This path splits hours with ResourceUsageUtils.CalculateUsagePercentage rather
                // than the component's CalculateHoursWorked used for labor. Days at zero or below
                // keep the full usage.
                res += ResourceUsageUtils.CalculateUsagePercentage(proParams.Usage, days, percentageHours, ref hoursWorked);
            }

            persist.HoursWorked = hoursWorked;
            // The total is computed in double and cast back to decimal. For example, a rate of
            // 45.50 for 8 hours gives 364.
            persist.TotalCost = (decimal)((double)persist.ChargeRate * persist.HoursWorked);

            res += persist.BeginTransaction("AddProCost");
            // Add runs only if every earlier step succeeded, including the copy, the hours
            // calculation and the transaction start.
            if (res.IsSuccess)
            {
                res += persist.Add();
            }

            if (res.IsSuccess)
            {
                res += persist.CommitTransaction("AddProCost");
            }
            else
            {
                res += persist.RollBackTransaction("AddProCost");
            }

            return res;
        }


        /// <summary>
        /// Same flow as AddNewProfessionalUsage, with contract, line item, rate key and the
        /// variable-rate flag also carried in the params. Each record is built by
        /// AddContractedServicesUsageRecord.
        /// </summary>
        private Result AddNewContractedServicesUsage(int ContractKey, string contractorID, int LineItemKey, int RateKey, bool bVariableRate, double workHours, string comments, int taskKey)
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");
            ILaborInspectionCost baseCostDate = (ILaborInspectionCost)base.CompList.GetByID("persist2");
            res = this.CheckChargeFields(true);
            if (res.IsSuccess)
            {
                res += serviceRequest.BeginTransaction(CRMCostsAddApplet.CostTransactionName);

                ResourceUsageParams details = new ResourceUsageParams();
                details.ContractKey = ContractKey;
                details.ContractorID = contractorID;
                details.LineItemKey = LineItemKey;
                details.RateKey = RateKey;
                details.VariableRate = bVariableRate;
                details.Usage = workHours;
                details.Comments = comments;
                details.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;
                if (res.IsSuccess)
                {
                    res += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(baseCost.ChargeDateTimeStart, baseCost.ChargeDateTimeEnd, baseCostDate.ChargeDateTimeStart, baseCostDate.ChargeDateTimeEnd, details, new ResourceUsageUtils.AddUsageRecord(this.AddContractedServicesUsageRecord), base.CurrentUser);
                }
                if (res.IsSuccess)
                {
                    res += serviceRequest.CommitTransaction(CostTransactionName);
                    res += serviceRequest.ContractorInspectionCosts.Load();
                }
                else
                {
                    res += serviceRequest.RollBackTransaction(CostTransactionName);
                }
            }

            // clear out dates if not being charged
            if ((string)GetStateValue("DateChargeTo") == "No")
                baseCost.ChargeDateTimeEnd = DateTime.MinValue;
            if ((string)GetStateValue("TimeCharge") == "No")
            {
                baseCostDate.ChargeDateTimeStart = DateTime.MinValue;
                baseCostDate.ChargeDateTimeEnd = DateTime.MinValue;
            }

            return res;
        }

        /// <summary>
        /// Callback for one contracted-services charge. It copies the contractor cost template and
        /// loads contract, contractor, line item and contract rate by key. It then chooses between
        /// the contract rate and the entered rate and saves in an "AddCSCost" transaction.
        /// </summary>
        private Result AddContractedServicesUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams servicesParams)
        {
            Result res = Result.Success;

            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");
            IContractorInspectionCost proBase = (IContractorInspectionCost)base.CompList.GetByID("ContractorInspectionCost");
            IContractorInspectionCost persist = (IContractorInspectionCost)base.NewComponent("Welririx.CRM.ContractorInspectionCost");
            res += persist.CopyFrom(proBase);

            double hoursWorked = servicesParams.Usage;
            if (days > 0)
            {
                res += ResourceUsageUtils.CalculateUsagePercentage(servicesParams.Usage, days, percentageHours, ref hoursWorked);
            }

            persist.HoursWorked = hoursWorked;
            persist.Comments = servicesParams.Comments;
            persist.ChargeDateTimeStart = chargeStart;
            persist.ChargeDateTimeEnd = chargeEnd;
            persist.ServiceRequest.ServiceRequestNumber = servicesParams.ServiceRequestNumber;
            persist.Contract.ContractKey = servicesParams.ContractKey;
            // The results of these related-record loads are not added to res.
            persist.Contract.LoadByKey();
            persist.ContractorContact.ContractorId = servicesParams.ContractorID;
            persist.ContractorContact.LoadByContractorId();
            persist.ContractLineItem.ContractLineItemKey = servicesParams.LineItemKey;
            persist.ContractLineItem.LoadByKey();
            persist.ContractRate.RateKey = servicesParams.RateKey;
            persist.ContractRate.LoadByKey();
            // The contract's rate is used unless the rate is variable and a non-zero rate was
            // entered. For example, with the variable flag on, an entered rate of 60 and a
            // contract rate of 40, the charge rate is 60. With the flag off it is 40.
            if (baseCost.Rate.Equals((decimal)0) || !servicesParams.VariableRate)
            {
                persist.ChargeRate = persist.ContractRate.Rate;
            }
            else
            {
                persist.ChargeRate = baseCost.Rate;
            }
            // Like the contractor path, the total is rate times hours, computed after the rate has
            // been chosen.
            persist.TotalCost = (decimal)((double)persist.ChargeRate * persist.HoursWorked);
            persist.DestinationBudgetKey = baseCost.DestinationBudgetKey.BudgetNumberKey > 1 ?
                baseCost.DestinationBudgetKey :
                null;
            persist.SourceBudgetKey = baseCost.SourceBudgetKey.BudgetNumberKey > 1 ?
                baseCost.SourceBudgetKey :
                null;

            res = persist.BeginTransaction("AddCSCost");
            if (res.IsSuccess)
            {
                res = persist.Add();
            }

            if (res.IsSuccess)
            {
                res += persist.CommitTransaction("AddCSCost");
            }
            else
            {
                persist.RollBackTransaction("AddCSCost");
            }

            return res;
        }


        /// <summary>
        /// Unlike the other three paths, this fills the existing "MaterialsInspectionCost"
        /// component instead of a new copy. It uses no outer service request transaction and clears
        /// no date state afterwards. The component is also added to the service request's
        /// MaterialInspectionCosts inside the "AddMatCost" transaction.
        /// </summary>
        private Result AddNewMaterialUsage(string StockArea, string StockLocation, string PartNumber, double usage, string comments, int taskKey)
        {
            Result errors = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)base.CompList.GetByID("ServiceRequest");
            ILaborInspectionCost baseCost = (ILaborInspectionCost)base.CompList.GetByID("persist");

            IMaterialInspectionCost procure = (IMaterialInspectionCost)base.CompList.GetByID("MaterialsInspectionCost");
            IIssueTransaction issue = (IIssueTransaction)base.CompList.GetByID("IssueTransaction");

            //unidirectional radiobuttons
            string rbchecks = "True";

            // Under "Check Issues", rbchecks takes the issue radio button's value. Under any other
            // method it stays "True", so the stock lookups run. Both later tests compare it
            // case-insensitively through ToUpper.
            if (GetStateValue("CostingMethod").ToString() == "Check Issues")
            {
                rbchecks = GetControlValueContaining("rbIssue").ToString();
            }

            procure.QuantityUsed = usage;
            procure.Comments = comments;
            // Rebuilding the DateTime from its parts keeps the start down to whole seconds,
            // dropping sub-second ticks and the original Kind.
            procure.ChargeDateTime = new DateTime(baseCost.ChargeDateTimeStart.Year, baseCost.ChargeDateTimeStart.Month,
                baseCost.ChargeDateTimeStart.Day, baseCost.ChargeDateTimeStart.Hour, baseCost.ChargeDateTimeStart.Minute, baseCost.ChargeDateTimeStart.Second);
            procure.Part.PartNumber = PartNumber;
            procure.ServiceRequest.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;

            // An empty StockArea skips the area load, which also sends the part lookup down the
            // else branch below.
            if (StockArea.Length > 0)
            {
                procure.StockInformation.StockArea.IsDeleted = 0;
                procure.StockInformation.StockArea.StockArea = StockArea;
                errors += procure.StockInformation.StockArea.LoadByID();
            }

            if (rbchecks.ToUpper() == "TRUE" && StockLocation.Length > 0)
            {
                procure.StockInformation.StockLocation.IsDeleted = 0;
                procure.StockInformation.StockLocation.LocationName = StockLocation;
                procure.StockInformation.StockLocation.StockArea.IsDeleted = 0;
                procure.StockInformation.StockLocation.StockArea.StockArea = StockArea;
                // The location's stock area key comes from the IssueTransaction component, not
                // from the area loaded just above.
                procure.StockInformation.StockLocation.StockArea.StockAreaKey = issue.StockInformation.StockLocation.StockArea.StockAreaKey;
                errors += procure.StockInformation.StockLocation.LoadByID();
            }

            // The stock information record is loaded only when issue checking is on and both
            // location and area names are present. Otherwise only the part is loaded by its
            // number.
            if (rbchecks.ToUpper() == "TRUE" && procure.StockInformation.StockLocation.LocationName.Length > 0 &&  procure.StockInformation.StockArea.StockArea.Length > 0)
            {
                procure.StockInformation.Part.IsDeleted = 0;
                procure.StockInformation.Part.PartNumber = PartNumber;
                errors += procure.StockInformation.Part.LoadByID();

                procure.StockInformation.IsDeleted = 0;
                errors += procure.StockInformation.LoadByID();
            }
            else
            {
                procure.Part.IsDeleted = 0;
                errors += procure.Part.LoadByID();
            }

            // For issue-based costing with the issue option off, the cost is tied to the issue's
            // receipt transaction and part. Its stock information is cleared and its key set to 1,
            // so the "greater than 1" stock test below cannot pick average cost.
            if ((GetStateValue("CostingMethod").ToString() == "Check Issues" && (rbchecks.ToUpper() == "FALSE")))
            {
                procure.DirectShipmentTransaction.TransactionNumber = issue.ReceiptTransactionNumber.TransactionNumber;
                procure.Part.PartKey = issue.Part.PartKey;
                procure.StockInformation.Clear();
                procure.StockInformation.StockInformationKey = 1;
            }


            // Rate order is as follows. A non-zero entered rate wins. Under "No Checks", stock
            // AverageCost is used when a stock key above 1 was found, else part BillCost when
            // PartKey is not 1. Under "Check Issues", the direct shipment's UnitCost is used when
            // its number is above 1, else SetRateForCheckIssues. Any other method with a zero
            // entered rate leaves Rate unchanged.
            if (baseCost.Rate != (decimal)0)
            {
                procure.Rate = baseCost.Rate;
            }
            else if (GetStateValue("CostingMethod").ToString() == "No Checks")
            {
                // Added check to see if Stock infomation was supplied, Billcost will be used if Stock infomation not key was found
                if (procure.StockInformation.StockInformationKey > 1)
                {
                    procure.Rate = procure.StockInformation.AverageCost;
                }
                else if (procure.Part.PartKey != 1)
                {
                    procure.Rate = procure.Part.BillCost;
                }
            }
            else if (GetStateValue("CostingMethod").ToString() == "Check Issues")
            {
              if (procure.DirectShipmentTransaction.TransactionNumber > 1)
              {
                procure.Rate = procure.DirectShipmentTransaction.UnitCost;
              }
              else
              {
                procure.SetRateForCheckIssues();
              }
            }


            // For example, a rate of 2.50 with 4 units used gives a total of 10.
            procure.TotalCost = (decimal)((double)procure.Rate * (double)procure.QuantityUsed);
            procure.DestinationBudgetKey = baseCost.DestinationBudgetKey.BudgetNumberKey > 1 ?
                baseCost.DestinationBudgetKey :
                null;
            procure.SourceBudgetKey = baseCost.SourceBudgetKey.BudgetNumberKey > 1 ?
                baseCost.SourceBudgetKey :
                null;

            // Any lookup error gathered above prevents the save. The component still keeps the
            // values filled in here.
            if (errors.IsSuccess)
            {
                errors += procure.BeginTransaction("AddMatCost");

                if (errors.IsSuccess)
                {
                    errors += procure.Add();
                }
                if (errors.IsSuccess)
                {
                    // The collection add shares the "AddMatCost" transaction, so its failure rolls
                    // back the record added just before.
                    errors += serviceRequest.MaterialInspectionCosts.Add(procure);
                }
                if (errors.IsSuccess)
                {
                    errors += procure.CommitTransaction("AddMatCost");
                }
                else
                {
                    procure.RollBackTransaction("AddMatCost");
                }
            }

            return errors;
        }
    }
}
