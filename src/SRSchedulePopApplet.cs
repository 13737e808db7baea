/*
 * Shows a modal popup for a service request's scheduled date range and checks whether that range
 * conflicts with existing resource schedules. SetDefaultValues registers a ServiceRequest
 * component under bo_SR, and the keyed InitView, CloseSRSchedule, UpdateSRSchedule and
 * CheckSchedule all fetch it from CompList. InitView(int, DateTime, DateTime) widens the loaded
 * schedule to cover the given dates and saves the resulting start and end in state.
 * UpdateSRSchedule reads them back through CheckSchedule, then either reports a conflict or closes
 * the popup with the component.
 */
namespace Welririx.CRM
{
    using System;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Entity;
    using Welririx.Partner;
    using Welririx.Incident;
    using Welririx.WorkOrder;
    using Welririx.Project;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;
    using Welririx.Area;
    using Welririx.Parcel;
    using Welririx.LicenseProf;
    using Welririx.Status;
    using Welririx.Fee;
    using Welririx.BillableCheckList;
	
	//==================================================
	public class SRSchedulePopApplet : ChildVisualApplet
	{
		protected const string bo_SR = "ServiceRequest"; 
		protected override string PageUrl
		{
			
			get
			{
				// Both InitView overloads open this page as a 400 by 336 modal window.
				return PagePath + "/SRSchedulePopup.aspx";
			}
		}

		//==================================================
		// Invoked by maintain application on initial call.
		// 
		//==================================================
		public override Result InitView()
		{
			Result rErr = Result.Success;
			
			if (rErr.IsSuccess)
			{
				rErr = OpenModalWindow(PageUrl, 400, 336, "Service Request Schedule Date Range");	
			}
			return rErr;
		}

		//==================================================
		// Invoked by action handler
		// 
		//==================================================
		public Result InitView(int iSRNum, DateTime dtStart, DateTime dtEnd)
		{
			Result rErr = Result.Success;
			// Depends on SetDefaultValues having already added the component under bo_SR.
			IServiceRequest comp = (IServiceRequest) CompList.GetByID(bo_SR);
			
			comp.ServiceRequestNumber =  iSRNum;
			rErr = comp.LoadByKey();

			// Starts from the stored schedule, then widens it. A stored range of 10 to 12 with
			// dtStart 9 and dtEnd 11 yields 9 to 12, because only an earlier start or a later end
			// replaces a bound.
			m_StartDate = comp.ScheduledStartDateTime;
			m_EndDate = comp.ScheduledDueDateTime;
			
			if (rErr.IsSuccess)
			{
				if (dtStart < comp.ScheduledStartDateTime)
				{
					comp.ScheduledStartDateTime = dtStart;
					m_StartDate = dtStart;
				}
				if (dtEnd > comp.ScheduledDueDateTime)
				{
					comp.ScheduledDueDateTime = dtEnd;
					m_EndDate = dtEnd;
				}
			}

			// Saved whether or not the load succeeded, so CheckSchedule can read the dates on a
			// later request.
			SaveStateValue("StartDateTime", m_StartDate);
			SaveStateValue("EndDateTime", m_EndDate);

			if (rErr.IsSuccess)
			{
				rErr = OpenModalWindow(PageUrl, 400, 336, "Service Request Schedule Date Range");
			}
			return rErr;
		}
		//========================================================
		// Override base.SetDefaultValues
		//========================================================

		protected override Result SetDefaultValues()
		{
			Result rErr = Result.Success;

			rErr = base.SetDefaultValues();

			// Created on each default-value pass and registered so the other handlers can find it
			// by bo_SR.
			IServiceRequest comp = (IServiceRequest) NewComponent("Welririx.CRM.ServiceRequest");
			CompList.Add(comp, bo_SR);
			
			return rErr;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(bo_SR);
		}

		protected override Result InitialLoad()
		{
			Result rErr = Result.Success;

			// Sets the localized notice on lblMsg before the base load runs; a missing label is
			// ignored.
			string msg = "ScheduleDateChange";
			LoadLocalString(ref msg, msg);
			UI.Web.Controls.Label lbl = (UI.Web.Controls.Label)FindControl("lblMsg");
			if (lbl != null)
			{
				lbl.Text = msg;
			}
			
			rErr = base.InitialLoad();

			return rErr;

		}
		public Result CloseSRSchedule()
		{
			Result rErr = Result.Success;
			IServiceRequest comp = (IServiceRequest) CompList.GetByID(bo_SR);
			// Closes the popup returning only the service request number, whereas UpdateSRSchedule
			// closes it returning the component itself.
			rErr = CloseModalView(comp.ServiceRequestNumber);
			return rErr;
		}
		
		public Result UpdateSRSchedule()
		{
			Result rErr = Result.Success;
			bool bConflict = false;
			IServiceRequest comp = (IServiceRequest) CompList.GetByID(bo_SR);

			// Conflict checking runs only when the page controls validate; otherwise the popup
			// stays open and success is returned.
			if (ValidatePageControls())
			{
				bConflict = CheckSchedule();
				if (bConflict)
				{
					string msg = "ScheduleDatesOutOfRange";
                    LoadLocalString(ref msg, msg);
                    OpenMessageBox(msg, UI.Web.Controls.CmdShowMessageBox.MessageBoxType.mbOKOnly);
				}
				else
				{
					rErr += CloseModalView(comp);
				}
			}
			return rErr;
		}

		private bool CheckSchedule()
		{
			// InitView(int, DateTime, DateTime) saves both dates; if either is missing from state
			// the field keeps its current value.
			object oStart = GetStateValue("StartDateTime");
			object oEnd = GetStateValue("EndDateTime");
			if (oStart != null)
			{
				m_StartDate = (DateTime)oStart;
			}
			if (oEnd != null)
			{
				m_EndDate = (DateTime)oEnd;
			}

			// Checks run in order for employees, fleet, plant equipment and vehicles, and the
			// first one returning true reports a conflict; a missing component counts as no
			// conflict.
			IServiceRequest comp = (IServiceRequest) CompList.GetByID(bo_SR);
			if (comp != null)
			{
				if (comp.CheckEmpSchedule(m_StartDate, m_EndDate))
					return true;
				if (comp.CheckFleetSchedule(m_StartDate, m_EndDate))
					return true;
				if (comp.CheckPlantEquipSchedule(m_StartDate, m_EndDate))
					return true;
				if (comp.CheckVehicleSchedule(m_StartDate, m_EndDate))
					return true;

				return false;	
			}
			else
				return false;
		}

		/// <summary>
		/// Both fields hold MinValue until InitView or CheckSchedule assigns them.
		/// </summary>
		private DateTime m_StartDate = DateTime.MinValue;
		private DateTime m_EndDate = DateTime.MinValue;
	}
}
