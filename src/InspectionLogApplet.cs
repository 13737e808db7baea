/*
 * Edits one service request inspection log, a ServiceRequestLog component kept in CompList under a
 * fixed key, either in a modal page or inline inside a host page. InitView parses a "TYPE-number"
 * key and opens the modal page, while InitViewEx takes a bare service request number, always adds,
 * and saves the host's callback name, whose presence marks inline mode for PageUrl, OnValidate and
 * UpdateInspectionLog. Entry values shared across postbacks live in applet state and are all
 * cleared in CleanUpStateSettings. OnChangeCreateLogMode decides whether a log can be created,
 * which gates the save done by OnValidate. UpdateInspectionLog adds or updates, then either closes
 * the window or hands the component to the parent.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// Applet used to add and edit service request inspection logs, either in a modal window or inline.
	/// </summary>
	public class InspectionLogApplet : ContainedVisualApplet
	{

		#region Local variables and Constants

		private const string m_SERVREQ = "ServiceRequest";
		private const string m_SERVREQLOG = "ServiceRequestLog";
		private const string m_DISP_GRID_ID = "gdInspectionLog";

		/// <summary>
		/// State key for the host's callback name; when it is set the applet runs inline.
		/// </summary>
		private const string m_STATE_OnAddLogMethod = "OnAddLogMethod";
		private const string m_ID_gbAddInspectionLog = "gbAddInspectionLog";
		private const string m_ID_ebLogType = "ebLogType";
		private const string m_ebLogType_Label = "ebLogType.LabelText";
		private const string m_ID_hcLogComments = "hcLogComments";
		private const string m_ID_btnAddAnotherLog = "btnAddAnotherLog";
		/// <summary>
		/// State key for the flag written by OnChangeCreateLogMode and read by OnValidate.
		/// </summary>
		private const string m_STATE_bCreateLog = "bCreateLog";
		/// <summary>
		/// State key for the host's SaveLogToDB attribute, which may be stored as a bool or as a
		/// string.
		/// </summary>
		private const string m_STATE_bSaveLogToDB = "bSaveLogToDB";
		#endregion


		#region	  - Properties

		/// <summary>
		/// Property to get the page url
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				string sUrl = "";
				// Inline mode is known only by the saved callback name, so InitView, which saves
				// none, always gets the .aspx page.
				if ( null == GetStateValue(m_STATE_OnAddLogMethod))
				{
					sUrl = PagePath + "/InspectionLog.aspx";
				}
				else
				{
					sUrl = PagePath + "/InspectionLogInline.ascx";
				}				   
			    
				return sUrl;
			}
		}
		#endregion


		#region	  - Base Class Override

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();

			if (result.IsSuccess)
			{
				// Later steps run only if earlier ones succeed, leaving the list with a single
				// fresh log component.
				result = CompList.Clear();
			}

			if (result.IsSuccess)
			{

				// Every other method finds the component by this key; a missing component is
				// treated as an expired session.
				CompList.Add(NewComponent("Welririx.CRM.ServiceRequestLog", Context.CurrentUser), m_SERVREQLOG);
			}

			return result;
		}


		/// <summary>
		/// Clears each state key this applet writes, so the next open does not inherit a stale
		/// Type, callback or flag.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("Type");
			ClearStateValue("InspectorID");
			ClearStateValue("ServiceRequestNumber");
			ClearStateValue(m_STATE_OnAddLogMethod);
			ClearStateValue(m_ID_btnAddAnotherLog);
			ClearStateValue(m_STATE_bCreateLog);
			ClearStateValue(m_STATE_bSaveLogToDB);
			ClearStateValue(m_ebLogType_Label);
		}

		
		/// <summary>
		/// The key must hold a hyphen and a number after it. "ADD-1234" sets ServiceRequestNumber
		/// 1234 and LogBy to the current employee, while "EDIT-57" loads log 57 and reads the
		/// request number from it.
		/// </summary>
		public override Result InitView(Object objKey)
		{
			Result result = Result.Success;
			IServiceRequestLog servreqlog = (IServiceRequestLog) CompList.GetByID(m_SERVREQLOG);

			if (servreqlog != null)
			{				
				string strInspectorID = VContext.CurrentUser.Employee.EmployeeID;
				char[] delimiters = {'-'};
				string strkey = objKey.ToString();
				string[] tokens = strkey.Split(delimiters);
				string sType = tokens[0].ToString();

				int iServiceRequestNumber = 0;
				int iKey = 0;

				SaveStateValue("Type", sType);

				// The comparison is case-sensitive, so any type other than exactly "ADD" takes the
				// load path.
				if (sType.CompareTo("ADD") == 0)
				{
					iServiceRequestNumber = Converter.CastToInt(tokens[1].ToString());
					servreqlog.LogBy.EmployeeID = strInspectorID;
					servreqlog.ServiceRequest.ServiceRequestNumber =iServiceRequestNumber;
				}
				else
				{
					iKey = Converter.CastToInt(tokens[1].ToString());
					servreqlog.CustomerLogKey = iKey;
					// If the load fails, the request number stays 0 and is still saved to state.
					result = servreqlog.LoadByKey();
					if (result.IsSuccess)
					{
						iServiceRequestNumber = servreqlog.ServiceRequest.ServiceRequestNumber;
					}
				}

				SaveStateValue("InspectorID", strInspectorID);
				SaveStateValue("ServiceRequestNumber", iServiceRequestNumber);
				// The result of the load is replaced by the result of opening the 580 by 401 modal
				// window.
				result = OpenModalWindow(PagePath + "/InspectionLog.aspx", 580, 401, "Service Request Log");
			}
			else
			{
				result = HandleSessionExpiration();
			}

			return result;
		}

		public override Result InitViewEx(Object key, UserControlContainer ucc)
		{
			Result result = Result.Success;			
			IServiceRequestLog servreqlog = (IServiceRequestLog) CompList.GetByID(m_SERVREQLOG);

			if(servreqlog != null)
			{				
				// Inline use always adds, so the key is the service request number itself.
				int iServiceRequestNumber = Converter.CastToInt(key);
				string InspectorID = VContext.CurrentUser.Employee.EmployeeID;

				servreqlog.LogBy.EmployeeID = InspectorID;
				servreqlog.ServiceRequest.ServiceRequestNumber = iServiceRequestNumber;
				
				// OnAddLog names the parent's callback and SaveLogToDB may stop the save to the
				// database; both come from the container's attributes.
				SaveStateValue(m_STATE_OnAddLogMethod, ucc.Attributes["OnAddLog"]);
				SaveStateValue(m_STATE_bSaveLogToDB, ucc.Attributes["SaveLogToDB"]);
				SaveStateValue("Type", "ADD");
				SaveStateValue("InspectorID", InspectorID);
				SaveStateValue("ServiceRequestNumber", iServiceRequestNumber);
				ucc.Bind = "";
				// The component has not been loaded, so its current CustomerLogKey is passed on as
				// the key.
				result = base.InitViewEx(servreqlog.CustomerLogKey, ucc);
			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;
		}

		protected override Result InitialLoad()
		{
			Result Result = Result.Success;
			Result = base.InitialLoad();

			// The label text is cached so later messages can name the field even when the control
			// is not found.
			EditBox eb = FindControl(m_ID_ebLogType) as EditBox;

			if ( null != eb )
			{
				SaveStateValue(m_ebLogType_Label, eb.LabelText);
			}

			if ( null != GetStateValue(m_STATE_OnAddLogMethod))
			{
				Button btnAddAnother = FindControl(m_ID_btnAddAnotherLog) as Button;
				if ( null != btnAddAnother )
				{
					// The client ID is cached because OnChangeCreateLogMode enables the button by
					// this ID.
					SaveStateValue(m_ID_btnAddAnotherLog, btnAddAnother.ClientID);
				}
			}

			return Result;
		}

		#endregion


		#region	  - OnXXXX Methods

		/// <summary>
		/// Verify that the Log Type is populated, if embedded on the Service Request.aspx page
		/// </summary>
		public Result IsLogTypePopulated()
		{
			Result result = Result.Success;
			// An empty value gives NoDataFound instead of an error result.
			string LogType = GetControlValue(m_ID_ebLogType).ToString();

			if (string.IsNullOrEmpty(LogType))
			{
				result = Result.NoDataFound;
			}

			return result;
		}

		/// <summary>
		/// Verify that the Comments were populated, if embedded on the Service Request.aspx page
		/// </summary>
		public Result IsCommentsPopulated()
		{
			Result result = Result.Success;
			string Comments = GetControlValue(m_ID_hcLogComments).ToString();

			if (string.IsNullOrEmpty(Comments))
			{
				result = Result.NoDataFound;
			}

			return result;
		}


		/// <summary>
		/// Update the SR Log
		/// </summary>
		public override Result OnValidate()
		{
			// This is null until OnChangeCreateLogMode has run, and then the save block below is
			// skipped.
			bool? bCreateLog = GetStateValue(m_STATE_bCreateLog) as bool?; //true if not add inline
			Result result = Result.Success;

			if (!ValidatePageControls())
			{
				result = new Result(this, (long)LogDataNumbers.USER_ERROR, ResultSeverity.Error, LoadLocalString("SomeInspectionLogDataIsBad"));
				return result;					
			}

			// Saving happens here only inline with the flag set, so the modal path returns Success
			// after control validation.
			if (bCreateLog.HasValue && bCreateLog.Value && GetStateValue(m_STATE_OnAddLogMethod) != null)
			{
				IServiceRequestLog ServiceRequestLog = (IServiceRequestLog) CompList.GetByID(m_SERVREQLOG);
				if (ServiceRequestLog.LogType.Code.Trim().Length > 0)
				{
					result = UpdateInspectionLog();
					if (result.IsSuccess)
					{
						// Results are joined with +, and the cleared component is given back the
						// saved inspector and request number so the next entry belongs to the same
						// request.
						result = ServiceRequestLog.Clear();
						result = result + ServiceRequestLog.ClearAgencyChildren();

						string inspector = GetStateValue("InspectorID") as string;
						int? sr = GetStateValue("ServiceRequestNumber") as int?;

						if(inspector != null)
						{
							ServiceRequestLog.LogBy.EmployeeID = inspector;
						}

						if (sr.HasValue)
						{
							ServiceRequestLog.ServiceRequest.ServiceRequestNumber = sr.Value;
						}

						// Recomputes the flag and button state for the reset component.
						result = result + OnChangeCreateLogMode();
					}
				}
				else
				{
					// The label cached by InitialLoad is preferred, with the component's
					// PrettyName as the fallback.
					string labeltext = GetStateValue(m_ebLogType_Label) as string;
					if (labeltext != null)
					{
						result = SetValidationMessage(GetDecoratedName(m_ID_ebLogType), LoadLocalString("RequiredFieldPrompt", labeltext));
						result = result + new Result(this, (long)LogDataNumbers.USER_ERROR, ResultSeverity.Error, LoadLocalString("RequiredFieldPrompt", labeltext));
					}
					else
					{
						result = new Result(this, (long)LogDataNumbers.USER_ERROR, ResultSeverity.Error, LoadLocalString("RequiredFieldPrompt", ServiceRequestLog.LogType.PrettyName));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Runs the same save and reset as OnValidate without checking the flag or inline mode, and
		/// also moves focus.
		/// </summary>
		public Result OnAddAnotherLog()
		{
			Result result = Result.Success;
			if (!ValidatePageControls())
			{
				result = new Result(this, (long)LogDataNumbers.USER_ERROR, ResultSeverity.Error, LoadLocalString("SomeInspectionLogDataIsBad"));
				return result;					
			}

			IServiceRequestLog ServiceRequestLog = (IServiceRequestLog) CompList.GetByID(m_SERVREQLOG);
			if (ServiceRequestLog.LogType.Code.Trim().Length > 0)
			{
				result = UpdateInspectionLog();
				if (result.IsSuccess)
				{
					result = ServiceRequestLog.Clear();
					result = result + ServiceRequestLog.ClearAgencyChildren();

					string inspector = GetStateValue("InspectorID") as string;
					int? sr = GetStateValue("ServiceRequestNumber") as int?;

					if(inspector != null)
					{
						ServiceRequestLog.LogBy.EmployeeID = inspector;
					}

					if (sr.HasValue)
					{
						ServiceRequestLog.ServiceRequest.ServiceRequestNumber = sr.Value;
					}

					result = result + OnChangeCreateLogMode();
					result = result + Page.AddCommand(new CmdSetFocus(GetControlName(m_ID_ebLogType)));
				}
			}
			else
			{
				string labeltext = GetStateValue(m_ebLogType_Label) as string;
				if (labeltext != null)
				{
					// Unlike OnValidate, this sets only the field message and adds no error
					// result.
					result = SetValidationMessage(GetDecoratedName(m_ID_ebLogType), LoadLocalString("RequiredFieldPrompt", labeltext));
				}
				else
				{
					result = new Result(this, (long)LogDataNumbers.USER_ERROR, ResultSeverity.Error, LoadLocalString("RequiredFieldPrompt", ServiceRequestLog.LogType.PrettyName));
				}
			}

			// Focus on the comments box is queued on every path past validation, after any focus
			// on the log type box.
			result = result + Page.AddCommand(new CmdSetFocus(GetControlName(m_ID_hcLogComments)));
			return result;
		}


		/// <summary>
		/// Called to enable the Add Another button when changing Request Type - Only on the embedded Service Request.aspx page
		/// </summary>
		public Result OnChangeCreateLogMode(params object[] oArgs)
		{
			Result result = Result.Success;
			GridState gs = null;
			IServiceRequestLog ServiceRequestLog = (IServiceRequestLog) CompList.GetByID(m_SERVREQLOG);

			// When called back from the lookup window, the selected grid key becomes the log type
			// code.
			if (oArgs.Length > 0 && oArgs[0] is GridState)
			{
				gs = oArgs[0] as GridState;
				ServiceRequestLog.LogType.Code = gs.SelectedKey as string;
			}

			// True only when the page controls are valid and the code is not blank after trimming,
			// so a code of spaces gives false.
			bool bCreateLog = ValidatePageControls() && ServiceRequestLog.LogType.Code.Trim().Length > 0;
			
			SaveStateValue(m_STATE_bCreateLog, bCreateLog);


			// The same flag enables the Add Another button and marks the log type box as required.
			result = Page.AddCommand(new CmdSetControlAttribute(GetStateValue(m_ID_btnAddAnotherLog) as string, "enabled", bCreateLog));
			result = result + Page.AddCommand(new CmdSetControlAttribute(GetControlName(m_ID_ebLogType), "Required", bCreateLog));

			return result;
		}

		/// <summary>
		/// Opens the generic lookup page, which is specified in the applet definition file. 
		/// </summary> 
		public Result OnGenericPopupSelected()
		{
			// The lookup window reports its selection through OnChangeCreateLogMode.
			return OpenGenericSearchWindow(new EventDelegate(this.OnChangeCreateLogMode), true, true);
		}
		
		#endregion


		#region	  - Methods

		/// <summary>
		/// Update the Log Type
		/// </summary>
		public Result UpdateInspectionLog()
		{

			Result result = Result.Success;

			if (ValidatePageControls())
			{
				IServiceRequestLog ServiceRequestLog = (IServiceRequestLog) CompList.GetByID(m_SERVREQLOG);
				if (ServiceRequestLog != null)
				{
					object oSaveLogToDB = GetStateValue(m_STATE_bSaveLogToDB);
					bool? bSaveLogToDB = oSaveLogToDB as bool?;
					// A string attribute is parsed with bool.TryParse, so "False" gives false and
					// skips the save, while an unparsable value such as "no" stays null and is
					// saved.
					if (!bSaveLogToDB.HasValue && oSaveLogToDB is string)
					{
						bool bParsed;
						if (bool.TryParse((string)oSaveLogToDB, out bParsed))
						{
							bSaveLogToDB = bParsed;
						}
					}

					//If bSaveLogToDB is null or true, it means we want to save it to the DB
					//If it's not null and explicitly false (user said save it in inline mode),
					//then we don't save to the db here.
					if ( !bSaveLogToDB.HasValue || bSaveLogToDB.Value )
					{
						// Type comes from InitView or InitViewEx; "ADD" adds and any other value
						// updates.
						string Type = GetStateValue("Type") as string;
						
						if (Type.CompareTo("ADD") == 0)
						{
							result = ServiceRequestLog.Add();
						}
						else
						{
							result = ServiceRequestLog.Update();
						}
					}

					if (result.IsSuccess)
					{
						// This step also runs when the save was skipped. With no callback the
						// modal view closes; otherwise the parent's callback receives the
						// component.
						string callback = GetStateValue(m_STATE_OnAddLogMethod) as string;
						if (callback == null)
						{
							result = CloseModalView();
						}
						else
						{
							result = CallParentDelegate(callback, ServiceRequestLog );
						}
					}
				}
				else
				{
					result = HandleSessionExpiration();
				}
			}
			else
			{
				result = new Result(this, (long)LogDataNumbers.USER_ERROR, ResultSeverity.Error, LoadLocalString("SomeInspectionLogDataIsBad"));
			}
			return result;
		}


		/// <summary>
		/// Close the Modal application window.
		/// </summary>
		public Result CloseLogWindow()
		{
			return CloseModalView();
		}

		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;
			// The view closes only if the message box opened.
			result = OpenMessageBox("Your session has expired.");
			if (result.IsSuccess)
			{
				result = CloseView();
			}
			return result;
		}

		private string GetControlName(string sName)
		{
			string sControlName = "";

			// Returns the first ControlValues key that ends with the given ID, or an empty string
			// if none does; if several keys match, the one found depends on the dictionary's
			// enumeration order.
			IDictionaryEnumerator en = VContext.ControlValues.GetEnumerator();

			if (en != null)
			{
				while (en.MoveNext())
				{
					if (en.Key.ToString().EndsWith(sName))
					{
						sControlName = en.Key.ToString();
						break;
					}
				}
			}
			return sControlName;
		}

		/// <summary>
		/// Accept parameters and close window.
		/// </summary>
		protected override Result CloseModalView(bool clean, params Object[] vals)
		{
			Result result = Result.Success;
			// With a parent delegate, explicit values are passed first, then PrimaryKey, then
			// nothing; without one, the base class closes the view.
			if (ParentDelegate != null)
			{
				if (vals != null && vals.Length > 0)
				{
					result = CloseModalView(ParentDelegate, vals);
				}
				else if (PrimaryKey != null)
				{
					result = CloseModalView(ParentDelegate, PrimaryKey);
				}
				else
				{
					result = CloseModalView(ParentDelegate);
				}
			}
			else
			{
				result = base.CloseModalView(clean, vals);
			}
			// Clean-up runs after either path when requested.
			if (clean)
			{
				this.CleanUpApplet();
			}
			return result;
		}

		#endregion
	}
}
