/*
 * Adds cost usage records of several kinds (fleet and plant equipment or equipment type, labor or
 * job classification, professional and contracted services, tool, vehicle or vehicle type) for the
 * current task of an inspection costs applet. Each public Rule method fetches its shared
 * inspection-cost component from CompList by ID, runs ValidatePageControls and then
 * ValidateChildApplets, and goes on only when the combined Result is successful with Info
 * severity. For unit-based entries, the unit typed into a search control is loaded and copied onto
 * the shared component, together with its type code, before the matching AddNew method runs. After
 * a successful add, the named grid is refreshed through UpdateCostsGrid. The contractor rules
 * first check the contractor with ValidateContractorID, and the contracted-services rule also
 * picks a service contract rate by quantity, date, rate and cost limits.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.CodeGenerator;
using Welririx.Core.Business;

using Welririx.Core.SecurityManager;
using Welririx.Security;

using Welririx.AssetManagement;
using Welririx.AssetManagement.Plant;
using Welririx.AssetManagement.Fleet;
using Welririx.AssetManagement.Operational;

using Welririx.Resources;
using Welririx.Common;
using Welririx.UI.Web.Controls;
using Welririx.Work;
using Welririx.UI.Web;
using Welririx.Activity;
using Welririx.Contract;
using Welririx.RequestManagement;

namespace Welririx.CRM
{
    public partial class CRMCostsAddApplet 
    {
        /// <summary>
        /// Records fleet equipment usage for a specific unit. When the unit entered in the search
        /// control differs from the one already on the component, it is looked up, and its ID and
        /// type code replace those on the component before the add. An unknown unit stops the
        /// method with a validation message on that control, and nothing is added.
        /// </summary>
        public Result RuleAddFleetEquipmentUsage()
        {
            Result result = Result.Success;
            // Every field read later (unit, type, operator, quantity, comments) comes from this
            // shared component, fetched by ID from CompList. The task key is captured before
            // validation and passed to the add.
            IFleetEquipmentInspectionCost feqInspectionCost = (IFleetEquipmentInspectionCost)CompList.GetByID("FleetEquipmentInspectionCost");

            // Save the current task component, for later re-use
            int inspectionTask = GetCurrentTaskKey();

            // When page-level control validation fails, nothing more is validated or added, and
            // the method returns the initial Success.
            if (ValidatePageControls())
            {
                // Child applet results are merged into result with +=, so any warning or error
                // they report is carried into the check below and into the return value.
                result += ValidateChildApplets();

                // Both conditions are required: a successful result whose severity is anything
                // other than Info also blocks the add.
                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Obtain the asset unit from the control's value
                    string assetUnitControl = GetDecoratedName("AssetControl_FEQ_SearchEdit_ebID");

                    // When the decorated name cannot be resolved, the lookup is skipped and the
                    // add uses whatever unit and type the component already holds.
                    if (assetUnitControl != null)
                    {
                        // Get the asset unit from the control's value
                        string assetUnit = GetControlValueContaining("AssetControl_FEQ_SearchEdit_ebID").ToString();

                        // This fresh FleetEquipment component serves only as a lookup buffer for
                        // the entered ID.
                        IFleetEquipment asUnitObj = (IFleetEquipment)NewComponent("Welririx.AssetManagement.Fleet.FleetEquipment");

                        // An empty entry keeps the component's current unit. A value equal to the
                        // current unit ID also skips LoadByID, so the unit and type already on the
                        // component are used as they stand.
                        if (assetUnit.Length > 0)
                        {
                            // Verify the component
                            if (asUnitObj != null &&
                            feqInspectionCost.EquipmentUnit.ID != assetUnit)
                            {
                                asUnitObj.ID = assetUnit;
                                // The unit and its type are replaced only when a different unit is
                                // found.
                                result += asUnitObj.LoadByID();

                                // LoadByID can succeed yet report no data; both that case and a
                                // failure are treated as an invalid unit ID.
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    feqInspectionCost.EquipmentUnit.ID = asUnitObj.ID;
                                    feqInspectionCost.EquipmentType.Code = asUnitObj.UnitType.Code;
                                }
                                else
                                {
                                    // The validation message result is returned directly, so the
                                    // load result merged above is not returned and no usage is
                                    // added.
                                    return SetValidationMessage(assetUnitControl, LoadLocalString("InvalidFleetEquipmentID"));
                                }
                            }
                        }
                    }
                    // Add a new FleetEquipmentUsage
                    result = AddNewFleetEquipmentUsage(feqInspectionCost.EquipmentUnit.ID, feqInspectionCost.EquipmentType.Code,
                    feqInspectionCost.Operator.EmployeeID, feqInspectionCost.QuantityUsed, 0,
                    feqInspectionCost.Comments, inspectionTask);

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        // The result of AddNewFleetEquipmentUsage replaces, rather than merges
                        // with, the earlier accumulated result. Only the add therefore decides
                        // whether this grid is refreshed and what is returned.
                        UpdateCostsGrid("gridFleetEqUsage");
                    }
                }
            }

            // Returns the untouched Success when page validation failed; otherwise returns the
            // child-applet result or the add result.
            return result;
        }

        /// <summary>
        /// Records fleet equipment usage by type only. An empty unit ID is passed, so only the
        /// equipment type code on the component identifies the equipment, and no unit lookup is
        /// done.
        /// </summary>
        public Result RuleAddFleetEquipmentTypeUsage()
        {
            Result result = Result.Success;
            IFleetEquipmentInspectionCost feqInspectionCost = (IFleetEquipmentInspectionCost)CompList.GetByID("FleetEquipmentInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Add a new FleetEquipmentUsage
                    result = AddNewFleetEquipmentUsage("", feqInspectionCost.EquipmentType.Code,
                    feqInspectionCost.Operator.EmployeeID, feqInspectionCost.QuantityUsed, 0,
                    feqInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridFleetEqTypeUsage");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records labor usage for a job classification with an empty employee ID, using the hours
        /// and comments on the shared labor component and the current task key.
        /// </summary>
        public Result RuleAddJobClassUsage()
        {
            Result result = Result.Success;
            ILaborInspectionCost laborInspectionCost = (ILaborInspectionCost)CompList.GetByID("LaborInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Add a new LaborUsage - The employee will be "" always(This is for job classificaitons only)
                    result = AddNewLaborUsage("", laborInspectionCost.JobClassification.Code,
                    laborInspectionCost.HoursWorked, laborInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridJobClassUsage");

                        // After a successful add and grid refresh, the labor component is cleared
                        // and the clear result is merged into what is returned. The employee-based
                        // labor rule below does not clear it.
                        result += laborInspectionCost.Clear();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records labor usage for an employee, a job classification or both, taken from the shared
        /// labor component. At least one of the two must be non-blank after trimming.
        /// </summary>
        public Result RuleAddLaborUsage()
        {
            Result result = Result.Success;
            ILaborInspectionCost laborInspectionCost = (ILaborInspectionCost)CompList.GetByID("LaborInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Verify if either Employee or JobClassification are not present
                    if ((laborInspectionCost.Employee.EmployeeID.Trim() == "") &&
                    (laborInspectionCost.JobClassification.Code.Trim() == ""))
                    {
                        // Set the error messages
                        string myLocalString = "EmpOrClassRequired";
                        // The variable first holds the resource key and is then overwritten with
                        // the loaded text through the ref parameter, so one string serves as both
                        // key and message.
                        LoadLocalString(ref myLocalString, myLocalString);

                        Page.AddCommand(new CmdSetPageLevelMsg("", myLocalString, false));
                        // Returns without adding anything. The message is shown at page level, and
                        // the returned result is the successful one from validation, so callers
                        // see no failure here.
                        return result;
                    }

                    // Add a new LaborUsage 
                    result = AddNewLaborUsage(laborInspectionCost.Employee.EmployeeID, laborInspectionCost.JobClassification.Code,
                    laborInspectionCost.HoursWorked, laborInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridLaborUsage");
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Plant equipment version of the unit-based rule. An entry in the plant search control
        /// that differs from the current unit is loaded as PlantEquipment, and its ID and type code
        /// replace those on the plant inspection-cost component before the add.
        /// </summary>
        public Result RuleAddPlantEquipmentUsage()
        {
            Result result = Result.Success;
            IPlantEquipmentInspectionCost plantInspectionCost = (IPlantEquipmentInspectionCost)CompList.GetByID("PlantEquipmentInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Obtain the asset unit from the control's value
                    string assetUnitControl = GetDecoratedName("AssetControl_PEQ_SearchEdit_ebID");

                    if (assetUnitControl != null)
                    {
                        // Get the asset unit from the control's value
                        string assetUnit = GetControlValueContaining("AssetControl_PEQ_SearchEdit_ebID").ToString();

                        IPlantEquipment asUnitObj = (IPlantEquipment)NewComponent("Welririx.AssetManagement.Plant.PlantEquipment");

                        // An empty entry or an unchanged unit ID skips LoadByID and keeps the
                        // component's current unit and type.
                        if (assetUnit.Length > 0)
                        {
                            // Verify the component
                            if (asUnitObj != null &&
                            plantInspectionCost.EquipmentUnit.ID != assetUnit)
                            {
                                asUnitObj.ID = assetUnit;
                                result += asUnitObj.LoadByID();

                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    plantInspectionCost.EquipmentUnit.ID = asUnitObj.ID;
                                    plantInspectionCost.EquipmentType.Code = asUnitObj.UnitType.Code;
                                }
                                else
                                {
                                    // A load failure or a load with no data returns the
                                    // InvalidPlantEquipmentID message on the control, and nothing
                                    // is added.
                                    return SetValidationMessage(assetUnitControl, LoadLocalString("InvalidPlantEquipmentID"));
                                }
                            }
                        }
                    }
                    // Add a new PlantEquipmentUsage
                    result = AddNewPlantEquipmentUsage(plantInspectionCost.EquipmentUnit.ID, plantInspectionCost.EquipmentType.Code,
                    plantInspectionCost.Operator.EmployeeID, plantInspectionCost.QuantityUsed, 0,
                    plantInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridPlantEqUsage");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records plant equipment usage for the type code alone, passing an empty unit ID and the
        /// current task key; no unit lookup is done.
        /// </summary>
        public Result RuleAddPlantEquipmentTypeUsage()
        {
            Result result = Result.Success;
            IPlantEquipmentInspectionCost plantInspectionCost = (IPlantEquipmentInspectionCost)CompList.GetByID("PlantEquipmentInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Add a new PlantEquipmentUsage
                    result = AddNewPlantEquipmentUsage("", plantInspectionCost.EquipmentType.Code,
                    plantInspectionCost.Operator.EmployeeID, plantInspectionCost.QuantityUsed, 0,
                    plantInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridPlantEqTypeUsage");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records professional contractor hours. The contractor ID from the editboxContractor
        /// control is written onto the shared contractor component before anything else. The
        /// contractor is checked before the page, so when it is invalid ValidatePageControls is not
        /// run at all.
        /// </summary>
        public Result RuleAddProfessionalUsage()
        {
            Result result = Result.Success;
            IContractorInspectionCost professionalInspectionCost = (IContractorInspectionCost)CompList.GetByID("ContractorInspectionCost");

            // Save the current task component, for later re-use
            int inspectionTask = GetCurrentTaskKey();

            // Get the contractor from the UI, and place it on the parent contractor contact
            professionalInspectionCost.ContractorContact.ContractorId = GetControlValueContaining("editboxContractor").ToString();

            // Verify that the contractor is valid
            bool valid;

            // The lookup's Result is merged in as well, so a failed load both marks the contractor
            // invalid and becomes part of what is returned.
            result += ValidateContractorID(professionalInspectionCost.ContractorContact.ContractorId, out valid);

            if (!valid)
            {
                result += SetValidationMessage(GetDecoratedName("editboxContractor"), LoadLocalString("InvalidContractor"));
            }
            else if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Add a new ProfessionalUsage
                    result = AddNewProfessionalUsage(professionalInspectionCost.ContractorContact.ContractorId, professionalInspectionCost.HoursWorked,
                    professionalInspectionCost.Comments, inspectionTask);

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridProfessionalUsage");
                    }
                }
            }

            return result;
        }

        // Verify that the contractor is valid
        private Result ValidateContractorID(string contractorID, out bool valid)
        {
            // Loads a contact identity by contractor ID and reports through valid whether one was
            // found. The load Result is returned so callers can merge it into their own.
            Result result = Result.Success;

            // Starts as false, so a failed or empty load leaves the contractor invalid; only a
            // successful load that finds data sets it to true.
            valid = false;

            IContactIdentity contracActor = NewComponent<IContactIdentity>();
            contracActor.ContractorId = contractorID;
            result += contracActor.LoadByContractorId();

            if (result.IsSuccess && !result.IsNoDataFound)
            {
                valid = true;
            }

            return result;
        }

        /// <summary>
        /// Records tool usage from the tool code, quantity and comments on the shared tool
        /// component, with the task key captured before validation.
        /// </summary>
        public Result RuleAddToolUsage()
        {
            Result result = Result.Success;
            IToolInspectionCost toolInspectionCost = (IToolInspectionCost)CompList.GetByID("ToolInspectionCost");

            // Save the current task component, for later re-use
            int inspectionTask = GetCurrentTaskKey();

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Add a new ToolUsage
                    result = AddNewToolUsage(toolInspectionCost.Tool.Code, toolInspectionCost.QuantityUsed,
                    toolInspectionCost.Comments, inspectionTask);

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridToolUsage");
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Vehicle version of the unit-based rule. An entry in the vehicle search control that
        /// differs from the component's vehicle ID is loaded as a Vehicle, and its ID and unit type
        /// code replace the component's vehicle and vehicle type before the add.
        /// </summary>
        public Result RuleAddVehicleUsage()
        {
            Result result = Result.Success;
            IVehicleInspectionCost vehicleInspectionCost = (IVehicleInspectionCost)CompList.GetByID("VehicleInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Obtain the asset unit from the control's value
                    string assetUnitControl = GetDecoratedName("AssetControl_VEH_SearchEdit_ebID");

                    if (assetUnitControl != null)
                    {
                        // Get the asset unit from the control's value
                        string assetUnit = GetControlValueContaining("AssetControl_VEH_SearchEdit_ebID").ToString();

                        IVehicle asUnitObj = (IVehicle)NewComponent("Welririx.AssetManagement.Fleet.Vehicle");

                        if (assetUnit.Length > 0)
                        {
                            // Verify the component
                            if (asUnitObj != null &&
                            vehicleInspectionCost.Vehicle.ID != assetUnit)
                            {
                                asUnitObj.ID = assetUnit;
                                result += asUnitObj.LoadByID();

                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    vehicleInspectionCost.Vehicle.ID = asUnitObj.ID;
                                    vehicleInspectionCost.VehicleType.Code = asUnitObj.UnitType.Code;
                                }
                                else
                                {
                                    // An unknown vehicle returns the InvalidVehicleID message on
                                    // the control, and nothing is added.
                                    return SetValidationMessage(assetUnitControl, LoadLocalString("InvalidVehicleID"));
                                }
                            }
                        }
                    }
                    // Add a new VehicleUsage
                    result = AddNewVehicleUsage(vehicleInspectionCost.Vehicle.ID, vehicleInspectionCost.VehicleType.Code,
                    vehicleInspectionCost.Operator.EmployeeID, vehicleInspectionCost.QuantityUsed, 0,
                    vehicleInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridVehicleUsage");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records vehicle usage by vehicle type only, with an empty vehicle ID and no lookup.
        /// </summary>
        public Result RuleAddVehicleTypeUsage()
        {
            Result result = Result.Success;
            IVehicleInspectionCost vehicleInspectionCost = (IVehicleInspectionCost)CompList.GetByID("VehicleInspectionCost");

            if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // Add a new VehicleUsage
                    result = AddNewVehicleUsage("", vehicleInspectionCost.VehicleType.Code,
                    vehicleInspectionCost.Operator.EmployeeID, vehicleInspectionCost.QuantityUsed, 0,
                    vehicleInspectionCost.Comments, GetCurrentTaskKey());

                    //Make parent applet refresh
                    if (result.IsSuccess)
                    {
                        UpdateCostsGrid("gridVehicleTypeUsage");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Records contracted-services hours against a service contract rate. After the contractor
        /// check and validation, it loads the contract, then the rates for that contract, line item
        /// and contractor. It takes the first rate whose approved quantity range holds the hours
        /// and whose dates cover the inspection's charge period. That rate must then pass the line
        /// item's rate range (for variable rates) and the approved cost range; otherwise a message
        /// box names the check that failed.
        /// </summary>
        public Result RuleAddContractedServicesUsage()
        {
            Result result = Result.Success;
            IContractorInspectionCost contractInspectionCost = (IContractorInspectionCost)CompList.GetByID("ContractorInspectionCost");

            // Get the contractor from the UI, and place it on the parent contractor contact
            contractInspectionCost.ContractorContact.ContractorId = GetControlValueContaining("ebContractor").ToString();

            // Verify that the contractor is valid
            bool valid;

            // Same contractor check as the professional rule, here reading the ebContractor
            // control.
            result += ValidateContractorID(contractInspectionCost.ContractorContact.ContractorId, out valid);

            if (!valid)
            {
                result += SetValidationMessage(GetDecoratedName("ebContractor"), LoadLocalString("InvalidContractor"));
            }
            else if (ValidatePageControls())
            {
                result += ValidateChildApplets();

                if (result.IsSuccess &&
                result.Severity == ResultSeverity.Info)
                {
                    // The contract and rate collection components are created for the current
                    // user.
                    IServiceContract ctrObj = NewComponent("Welririx.Contract.ServiceContract", CurrentUser) as IServiceContract;
                    IContactIdentity contractorObj = (IContactIdentity)NewComponent("Welririx.Resources.ContactIdentity");
                    IServiceContractRateCollection rateColl = NewComponent("Welririx.Contract.ServiceContractRateCollection", CurrentUser) as IServiceContractRateCollection;
                    // Stays 0 unless a rate passes every check; it is the rate key passed to the
                    // add.
                    int rateToUse = 0;
                    // Starts at 1 and is replaced by the component's line item key once a contract
                    // is found.
                    int contractLineItem = 1;
                    // Starts as true and is reset for each rate in the loop; it decides both
                    // whether usage is added and whether the grid refreshes. On paths that never
                    // enter the loop (no contract, no rates, hours of zero or less), it stays
                    // true.
                    bool MinMaxMeet = true;

                    // Load the contract at hand
                    ctrObj.ContractID = contractInspectionCost.Contract.ContractID;
                    // The Result of LoadByID is not merged; whether the contract loaded is judged
                    // only by the ContractKey test below.
                    ctrObj.LoadByID();

                    string defaultMessage = "";
                    // A ContractKey of 1 or less is treated as no contract and leads to the
                    // NoRates message.
                    if (ctrObj != null && ctrObj.ContractKey > 1)
                    {
                        // Get the contract line item and verify its valid
                        contractLineItem = contractInspectionCost.ContractLineItem.ContractLineItemKey;
                        // Line item keys of 1 or less also count as missing and lead to NoRates.
                        if (contractLineItem > 1)
                        {
                            // Load the rate collection and verify
                            rateColl.Contract = ctrObj.ContractKey;
                            // The rate collection is filtered by contract key and line item here,
                            // and by contractor identity below.
                            rateColl.ContractLineItem = contractLineItem;
                            // Load the contractor contact for ID
                            result += contractInspectionCost.ContractorContact.LoadByContractorId();
                            // The contractor contact was loaded by contractor ID just above so
                            // that its IdentityKey can restrict the rates to this contractor; that
                            // load result is merged into result.
                            rateColl.ContractorContact = contractInspectionCost.ContractorContact.IdentityKey;
                            result += rateColl.Load();

                            // An empty rate collection leads to NoRates. With rates present but
                            // hours of zero or less, nothing is added and no message is shown.
                            if ((rateColl != null) && (rateColl.Count > 0))
                            {
                                // Match the hours needed
                                if (contractInspectionCost.HoursWorked > 0)
                                {
                                    // 1.- Find the rate that meets the approved maximums and minimums
                                    if ((rateColl != null) && (rateColl.Count > 0))
                                    {
                                        // If not found approved minimum or maximum quantities...
                                        bool foundApprMinMaxQty = false;
                                        // The two flags record how far the candidates got, so the
                                        // messages after the loop can say whether no rate matched
                                        // the quantity or none matched the dates.
                                        bool foudEffectiveRate = false;

                                        // Rates are tried in collection order. The loop stops at
                                        // the first rate that passes the quantity and date checks,
                                        // even if that rate then fails the rate or cost check, so
                                        // later rates are not tried.
                                        foreach (IServiceContractRate r in rateColl)
                                        {
                                            // Reset for each rate so that, when the loop ends
                                            // without a break, this is false and one of the
                                            // messages after the loop is shown.
                                            MinMaxMeet = false;

                                            //Validate the contracted quantity min and max
                                            if (r.ApprovedMinimumQuantity <= contractInspectionCost.HoursWorked &&
                                            r.ApprovedMaximumQuantity >= contractInspectionCost.HoursWorked)
                                            {
                                                // For example, approved quantities of 1 to 10 accept
                                                // 8 hours but not 12.
                                                foundApprMinMaxQty = true;

                                                // Check the expiry date
                                                IWorkOrderInspection iwoi = (IWorkOrderInspection)CompList.GetByID("persist");

                                                // The charge dates and the entered rate come from
                                                // the work order inspection component stored under
                                                // the ID persist. A rate date equal to
                                                // NullDefault.DateTimeDefault counts as no limit,
                                                // and the comparisons use .Date only, so the time of
                                                // day is ignored. The rate must be in force on both
                                                // the charge start date and the charge end date, and
                                                // the last test also passes when the charge end is
                                                // unset.
                                                if (r.ExpireDate == Welririx.Core.Business.NullDefault.DateTimeDefault ||
                                                    r.ExpireDate.Date >= iwoi.ChargeDateTimeStart.Date)
                                                {
                                                    // Check the effective date
                                                    if (r.EffectiveDate == Welririx.Core.Business.NullDefault.DateTimeDefault ||
                                                        r.EffectiveDate.Date <= iwoi.ChargeDateTimeStart.Date)
                                                    {
                                                        // Check the expiry date
                                                        if (r.ExpireDate == Welririx.Core.Business.NullDefault.DateTimeDefault ||
                                                            r.ExpireDate.Date >= iwoi.ChargeDateTimeEnd.Date)
                                                        {
                                                            // Check the effective date
                                                            if (r.EffectiveDate == Welririx.Core.Business.NullDefault.DateTimeDefault ||
                                                                r.EffectiveDate.Date <= iwoi.ChargeDateTimeEnd.Date || iwoi.ChargeDateTimeEnd == Welririx.Core.Business.NullDefault.DateTimeDefault)
                                                            {
                                                                // Both flags are set before the rate and cost
                                                                // checks. If either check then fails, only its own
                                                                // message box is shown, not the quantity or date
                                                                // messages after the loop.
                                                                foudEffectiveRate = true;
                                                                MinMaxMeet = true;

                                                                // If the contract line item is variable, we should validate
                                                                // that the "rate" entered falls within the max and min rate allowed
                                                                bool lineIsVariable = contractInspectionCost.ContractLineItem.IsVariableRate;
                                                                // Fixed-rate lines use the contract rate. A variable
                                                                // line uses the inspection's own rate when it is
                                                                // non-zero and otherwise falls back to the contract
                                                                // rate. Example: with line limits of 40 to 60, an
                                                                // inspection rate of 0 and a contract rate of 50,
                                                                // the rate is 50 and passes; an inspection rate of
                                                                // 75 fails with MinMaxRate.
                                                                decimal rateEntered = r.Rate;
                                                                if (lineIsVariable && iwoi != null)
                                                                {
                                                                    if ((decimal)iwoi.Rate != 0)
                                                                    {
                                                                        rateEntered = (decimal)iwoi.Rate;
                                                                    }

                                                                    // If the rate entered is outside of the max or min rate
                                                                    // Set the error...
                                                                    if (rateEntered < contractInspectionCost.ContractLineItem.MinimumRate ||
                                                                        rateEntered > contractInspectionCost.ContractLineItem.MaximumRate)
                                                                    {
                                                                        // The variable-rate check failed, so the cost check
                                                                        // is skipped and, after the break, no usage is
                                                                        // added.
                                                                        MinMaxMeet = false;
                                                                        result += LoadLocalString(ref defaultMessage, "MinMaxRate");
                                                                        result += OpenMessageBox(defaultMessage);
                                                                    }
                                                                }

                                                                // The cost is the hours times the chosen rate,
                                                                // converted through double to decimal. For example,
                                                                // 8 hours at 50 gives 400, which is accepted when
                                                                // the rate's approved cost range is 100 to 500 and
                                                                // rejected with MinMaxApprovedCost when it is 100 to
                                                                // 300.
                                                                if (MinMaxMeet)
                                                                {
                                                                    // Validate the costs
                                                                    if (((decimal)(double)contractInspectionCost.HoursWorked * rateEntered >= r.ApprovedMinimumCost) &&
                                                                        ((decimal)(double)contractInspectionCost.HoursWorked * rateEntered <= r.ApprovedMaximumCost))
                                                                    {
                                                                        // This is the only place where rateToUse gets a real
                                                                        // rate key.
                                                                        rateToUse = r.RateKey;
                                                                    }
                                                                    else
                                                                    {
                                                                        MinMaxMeet = false;
                                                                        result += LoadLocalString(ref defaultMessage, "MinMaxApprovedCost");
                                                                        result += OpenMessageBox(defaultMessage);
                                                                    }
                                                                }

                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Add a new ContractedServicesUsage
                                        if (MinMaxMeet)
                                        {
                                            // The add passes 1 as its final argument, where the
                                            // other rules pass the current task key. Its Result is
                                            // merged into the accumulated one rather than
                                            // replacing it.
                                            result += AddNewContractedServicesUsage(ctrObj.ContractKey, contractInspectionCost.ContractorContact.ContractorId,
                                            contractLineItem, rateToUse,
                                            contractInspectionCost.ContractLineItem.IsVariableRate,
                                            contractInspectionCost.HoursWorked, contractInspectionCost.Comments, 1);
                                        }
                                        else if (!foundApprMinMaxQty)
                                        {
                                            // No rate's approved quantity range contained the
                                            // hours worked.
                                            result += LoadLocalString(ref defaultMessage, "MinMaxApprovedQty");
                                            result += OpenMessageBox(defaultMessage);
                                        }
                                        else if (!foudEffectiveRate)
                                        {
                                            // Some rate matched the quantity, but none was in
                                            // force across the charge start and end dates.
                                            result += LoadLocalString(ref defaultMessage, "NoEffectiveRate");
                                            result += OpenMessageBox(defaultMessage);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The rate collection for this contract, line item and contractor
                                // is empty.
                                result += LoadLocalString(ref defaultMessage, "NoRates");
                                result += OpenMessageBox(defaultMessage);
                            }
                        }
                        else
                        {
                            result += LoadLocalString(ref defaultMessage, "NoRates");
                            result += OpenMessageBox(defaultMessage);
                        }
                    }
                    else
                    {
                        result += LoadLocalString(ref defaultMessage, "NoRates");
                        result += OpenMessageBox(defaultMessage);
                    }

                    // The grid refreshed here is gridProfessionalUsage. The & operator evaluates
                    // both operands. Because MinMaxMeet stays true on the NoRates and zero-hour
                    // paths, the refresh also runs there whenever result is successful.
                    if (result.IsSuccess & MinMaxMeet)
                    {
                        UpdateCostsGrid("gridProfessionalUsage");
                    }
                }
            }
            // Returns the merged result of the contractor check, validation, contractor and rate
            // loads, message boxes and the add.
            return result;
        }
    }
}
