/*
 * Drives a modal popup for adding or editing a customer call on a service request. InitView stores
 * the request number, the call key and the start time in state, prepares the CustomerCall
 * component and opens the popup, and InitialLoad then lays out the taken-by and duration boxes.
 * SaveCustomerCall validates the page and the contact child applet, works out a new call's
 * duration, resolves the contact and adds or updates the call before closing the modal with it.
 * CheckContinue calls the save again when a failed contact validation left ProcessFlag true.
 */
using System;
using System.Collections;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.WebApp;
using Welririx.Resources;

namespace Welririx.CRM 
{
public class CustomerCallPopupApplet : Welririx.UI.Web.ChildVisualApplet
{
	protected override string PageUrl
	{
		get
		{
			return PagePath + "/CustomerCallPopup.aspx";
		}
	}

	/// <summary>
	/// Component list ID under which SetDefaultValues stores the call and every other method looks
	/// it up.
	/// </summary>
	private const string m_CUSTCALL = "CustomerCall";
	/// <summary>
	/// State key for the time InitView ran. SaveCustomerCall subtracts it from the current time to
	/// get a new call's duration.
	/// </summary>
	private const string m_CALL_START_TIME = "CallStart";

	/// <summary>
	/// Leaves the component list holding only a new CustomerCall for the current user. The other
	/// methods treat the absence of this entry as an expired session.
	/// </summary>
	protected override Result SetDefaultValues()
	{
		Result rc = Result.Success;
		rc = base.SetDefaultValues();
		if (rc.IsSuccess)
		{
			rc = CompList.Clear();
		}
		
		if (rc.IsSuccess)
		{
			CompList.Add(NewComponent("Welririx.CRM.CustomerCall", CurrentUser), m_CUSTCALL);
		}
		
		return rc;
	} 

	/// <summary>
	/// Removes the four state values this applet stores, in addition to the base cleanup.
	/// </summary>
	protected override void CleanUpStateSettings()
	{
		base.CleanUpStateSettings();
		ClearStateValue("ProcessFlag");
		ClearStateValue(m_CALL_START_TIME);
		ClearStateValue("ServiceRequestNumber");
		ClearStateValue("CustomerCallKey");
	} 

    /// <summary>
    /// oInputObject must be an ArrayList whose item 0 is the service request number and item 1 the
    /// customer call key, each converted through ToString. A call key of 0 means a new call.
    /// </summary>
    public override Result InitView(object oInputObject)
    {
        Result rc = Result.Success;
				
        //Store creation time of customer call.  This will be used to determine the duration
        //of a new call when it is saved
        SaveStateValue(m_CALL_START_TIME, ServerApplication.GetDateNow());

		ArrayList oArrayList = (ArrayList) oInputObject;
		
		int sRCaseKey = Converter.CastToInt(oArrayList[0].ToString());
		int sCustomerCallKey = Converter.CastToInt(oArrayList[1].ToString());
        
	    SaveStateValue("ServiceRequestNumber", sRCaseKey);
		SaveStateValue("CustomerCallKey", sCustomerCallKey);

		ICustomerCall oCustomerCall = (ICustomerCall) CompList.GetByID(m_CUSTCALL);
		if (oCustomerCall != null)
        {
            // New call: it is marked as not the initial caller, assigned to the current user's
            // employee and timestamped now, then the popup opens with the assignment title.
            if (sCustomerCallKey == 0)
            {
                oCustomerCall.IsInitialCaller = false;
                oCustomerCall.TakenBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                oCustomerCall.CallDateTime = ServerApplication.GetDateNow();
                rc = OpenModalWindow(PagePath +"/CustomerCallPopup.aspx", 800, 636, "Assign New Customer Call");
			}
            else
            {  //Caller exists:  edit mode
                // Existing call: the key and service request are set and the call is loaded. The
                // popup opens only if the load succeeds; otherwise the load result is returned.
                oCustomerCall.CustomerCallKey = sCustomerCallKey;
                oCustomerCall.ServiceRequest.ServiceRequestNumber = sRCaseKey;
				rc = oCustomerCall.Load();
                
				if (rc.IsSuccess)
                {
                    rc = OpenModalWindow(PagePath +"/CustomerCallPopup.aspx", 800, 636, "Edit Customer Call");    
                }                 
            }
        }
        else
        {  //Session must have expired:  handle gracefully			
			rc = HandleSessionExpiration();    
       	}

        return rc;
    }
	
	/// <summary>
	/// The stored call key selects the layout. For a new call, taken-by is editable and duration is
	/// hidden. For an existing call, both boxes are disabled and duration shows the stored value.
	/// </summary>
	protected override Result InitialLoad()
    {
        Result rc = Result.Success;

		int sCustomerCallKey = Converter.CastToInt(GetStateValue("CustomerCallKey"));
        
		// Both casts are used without null checks, so the popup page must contain controls with
		// these IDs.
		EditBox oTakenBy   = (EditBox) FindControl("ebCallTakenBy");
        EditBox oCallDuration  = (EditBox) FindControl("ebCallDuration");
		
        if (sCustomerCallKey == 0)
        {
			oTakenBy.Enabled = true;
            oCallDuration.Visible = false; 
        }
        else
        {
			oTakenBy.Enabled = false;
            oCallDuration.Enabled = false; 

			ICustomerCall oCustomerCall = (ICustomerCall) CompList.GetByID(m_CUSTCALL);
			
			if (oCustomerCall != null)
			{
				// CallDuration is in seconds. For example, 3725 becomes a TimeSpan of 1 hour, 2
				// minutes and 5 seconds, shown as "01:02:05".
				TimeSpan oCallDur = new TimeSpan(0, 0, 0, oCustomerCall.CallDuration);

				oCallDuration.Text = oCallDur.ToString(); 
			}	            
        }

        rc = base.InitialLoad();
		return rc;
    }
	
	/// <summary>
	/// Runs only when the page controls validate. ProcessFlag starts false and becomes true when
	/// the contact child applet's OnValidate returns anything but Success severity. In that case
	/// nothing is saved, and CheckContinue later calls this method again.
	/// </summary>
	public Result SaveCustomerCall()
	{
		Result rc = Result.Success;

		if (this.ValidatePageControls())
		{
			bool ValidationSuccess = true;
			this.SaveStateValue("ProcessFlag", false);
			
			VisualDelegate oChild = FindChild("Welririx.Resources.ContactControlApplet");
			
			if (oChild != null)
			{
				// The child receives this applet's type name as its only argument. Without a
				// child, rc stays Success.
				rc = CallChildApplet(oChild, "OnValidate", new object[1] {"Welririx.CRM.CustomerCallPopupApplet"}); 
			}

			if (rc.Severity != ResultSeverity.Success)
			{
				this.SaveStateValue("ProcessFlag", true);
				ValidationSuccess = false;
			}

			if (ValidationSuccess)
			{
				bool AddNewRecord = false;
				int sRCaseKey = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));

				int custCallKey = 0;
				if (GetStateValue("CustomerCallKey") != null)
				{
					custCallKey = Converter.CastToInt(GetStateValue("CustomerCallKey"));
				}

				ICustomerCall oCustomerCall = (ICustomerCall) CompList.GetByID(m_CUSTCALL);
				if (oCustomerCall != null)
				{
					if (custCallKey == 0)
					{
						// Duration is whole seconds since InitView. For example, a start at
						// 10:00:00 and a save at 10:03:30.9 differ by 2,109,000,000 ticks, and
						// integer division by 10,000,000 ticks per second gives 210.
						DateTime startTime = (DateTime) GetStateValue(m_CALL_START_TIME);
						long callDuration = (ServerApplication.GetDateNow().Ticks - startTime.Ticks)/TimeSpan.TicksPerSecond;
					
						oCustomerCall.CallDuration = Converter.CastToInt(callDuration);
						
						IServiceRequest oServiceRequest = (IServiceRequest) NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
						
						oServiceRequest.ServiceRequestNumber = sRCaseKey;
					
						// The call is linked to the request only if the request is found, but
						// AddNewRecord is set whatever the lookup returned.
						rc = oServiceRequest.LoadByKey();
						
						if (rc.IsSuccess&&!rc.IsNoDataFound)
						{
							oCustomerCall.ServiceRequest =  oServiceRequest;
						}
						
						AddNewRecord = true;
					}
					

					// Key 1 is the default contact. GetContactKey runs only if rc is still
					// successful, and may replace the key with the child applet's contact.
					int nContactKey = 1;
					if (rc.IsSuccess)
					{
						rc = GetContactKey(out nContactKey, true);
					}
					
					IContact oContact = (IContact) NewComponent("Welririx.Resources.Contact", CurrentUser);
					oContact.ContactKey = nContactKey;
					rc = oContact.LoadByKey();

					// The contact is applied when a specific contact (key above 1) was chosen, or
					// when the call's current contact key is 1 or less. Otherwise nothing is saved
					// and the modal stays open.
					if (rc.IsSuccess && ( nContactKey > 1 || oCustomerCall.Contact.ContactKey <= 1))
					{
						//if the contact was not found and the user didn't decided to create a new contact
						//show the not found warning message.
						if (rc.IsNoDataFound && nContactKey != -99)
						{
							// For example, key 57 with no matching record only shows this warning.
							// Key -99 with no record skips the warning and continues to the save.
							rc = OpenMessageBox(LoadLocalString("ContactNotFound", new string[0]), Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Warning);
						}
						else
						{
							//If the primary contact of the customer call was not defined, define it as the default contact
							if (oContact.ContactKey == -99)
							{
								// -99 is mapped to the default contact 1 before the contact is
								// attached.
								oContact.ContactKey = 1;
							}
							oCustomerCall.Contact = oContact;

							if (AddNewRecord)
							{   
								rc = oCustomerCall.Add();
							}
							else
							{
								rc = oCustomerCall.Update();
							}

							// The saved call is passed back to the window that opened the modal.
							if (rc.IsSuccess)
							{
								//NOTE: we don't give any feedback to user here, because we have already gone back
								rc = CloseModalView(new object[1] {oCustomerCall});
							}
						}
					}
								
				}
				else
				{  //session has expired
					rc = HandleSessionExpiration();
				}
			}
		}

		return rc;
	}

	/// <summary>
	/// Shows a message and then closes the view, but only if the message box call succeeded.
	/// </summary>
	protected Result HandleSessionExpiration()
	{
		Result rc = Result.Success;
		
		rc = OpenMessageBox("Your session has expired.");

		if (rc.IsSuccess)
		{
			rc = CloseView(); 
		}
	
		return rc;
	}

	/// <summary>
	/// nContactKey is always assigned and falls back to 1 when the child applet or its key is
	/// missing. The result is Success unless appending comments fails.
	/// </summary>
	private Result GetContactKey(out int nContactKey, bool appendComments)
	{
		Result rc = Result.Success;

		#region work out nContactKey
		nContactKey = 1;
		object contactValue = GetChildDelegatePrimaryKey("Welririx.Resources.ContactControlApplet");

		if (contactValue != null)
		{
			// An int key is loaded into a Contact so that the rest of the method works with
			// IContact. Any other non-null value must already be an IContact.
			if (contactValue is int)
			{ 
				//int is returned when '-99' is passed as a prameter, tho this is modifed in cusomter call caller watch.
				//its assumed that this is never the case on this page because the default is not passed, but 
				//instead a blank string is passsed.
				IContact contact = (IContact) NewComponent("Welririx.Resources.Contact");
				contact.ContactKey = (int)contactValue;
				contact.Load();
				
				contactValue = contact;
			}

			IContact c = (IContact)contactValue;
			nContactKey = c.ContactKey;
			// 0 becomes 1. So with appendComments, keys 0, 1 and -99 all copy the contact's
			// details into the call's comments.
			if (nContactKey == 0)
			{
				nContactKey = 1;
			}

			if ( (nContactKey == 1 )|| (nContactKey == -99))
			{
				if (appendComments)
				{
					rc = AppendContactInfoToComments(c);
				}
			}
		}

		#endregion
		return rc;
	}

	/// <summary>
	/// Builds an HTML block from the contact's name, address, phones and email, HTML-encoding each
	/// field before concatenating. It appends the block under a "Contact Information:" heading in
	/// the call's comments.
	/// </summary>
	private Result AppendContactInfoToComments(IContact oContact)
	{
		Result rc = Result.Success;

		#region add additional data to comments box

		ICustomerCall oCustomerCall = (ICustomerCall) CompList.GetByID(m_CUSTCALL);
		if (oCustomerCall != null)
		{
			string lastName = System.Web.HttpUtility.HtmlEncode(oContact.Identity.LastName);
			string firstName = System.Web.HttpUtility.HtmlEncode(oContact.Identity.FirstName);
			string middleName  = System.Web.HttpUtility.HtmlEncode(oContact.Identity.MiddleName);
			string title = System.Web.HttpUtility.HtmlEncode(oContact.Identity.Title);

			string addressLine1 = System.Web.HttpUtility.HtmlEncode(oContact.AddressLine1);
			string addressLine2 = System.Web.HttpUtility.HtmlEncode(oContact.AddressLine2);
			string city = System.Web.HttpUtility.HtmlEncode(oContact.City);
			string state = System.Web.HttpUtility.HtmlEncode(oContact.State);
			string postalCode = System.Web.HttpUtility.HtmlEncode(oContact.PostalCode);
			string country = System.Web.HttpUtility.HtmlEncode(oContact.Country);

			string dayPhone = System.Web.HttpUtility.HtmlEncode(oContact.DayPhone);
			string eveningPhone = System.Web.HttpUtility.HtmlEncode(oContact.EveningPhone);
			string faxNumber = System.Web.HttpUtility.HtmlEncode(oContact.FaxNumber);
			string pagerNumber = System.Web.HttpUtility.HtmlEncode(oContact.PagerNumber);
			string pagerPin = System.Web.HttpUtility.HtmlEncode(oContact.PagerPIN);
			string mobileNumber = System.Web.HttpUtility.HtmlEncode(oContact.MobileNumber);
			string eMailAddress = System.Web.HttpUtility.HtmlEncode(oContact.EMailAddress);

			string contactInfo = "";

				
			string serviceComments = oCustomerCall.Comments;

			// A section gets its <P> wrapper only if one of its fields is non-empty. For example,
			// title "Dr", first "Ann" and last "Lee" give "<P>Dr Ann Lee</P> ".
			if ( (title.Length > 0 ) || (firstName.Length > 0) || (middleName.Length > 0) || (lastName.Length > 0) )
			{
				contactInfo = "<P>" + contactInfo;
			}
			if (title.Length > 0)
			{
				contactInfo = contactInfo + title + " ";
			}
			if (firstName.Length > 0)
			{
				contactInfo = contactInfo + firstName;
			}
			if (middleName.Length > 0)
			{
				contactInfo = contactInfo + " " + middleName;
			}
			if (lastName.Length > 0)
			{
				contactInfo = contactInfo + " " + lastName;
			}
			if ( (title.Length > 0 ) || (firstName.Length > 0) || (middleName.Length > 0) || (lastName.Length > 0) )
			{
				contactInfo = contactInfo + "</P> ";
			}


			if ( (addressLine1.Length > 0) || (addressLine2.Length > 0) || (city.Length > 0) || 
				(state.Length > 0) || (postalCode.Length > 0) || (country.Length > 0) )
			{
				contactInfo = contactInfo + "<P>";
			}
			if (addressLine1.Length > 0)
			{
				contactInfo += addressLine1;
			}
			if (addressLine2.Length > 0)
			{
				contactInfo = contactInfo + " " + addressLine2;
			}
			// <br> ends the street lines only when one of them is present. City, state, postal
			// code and country then follow on one line, separated by spaces.
			if ((addressLine1.Length > 0) || (addressLine2.Length > 0))
			{
				contactInfo += "<br>";
			}
			if (city.Length > 0)
			{
				contactInfo += city;
			}
			if (state.Length > 0)
			{
				contactInfo = contactInfo + " " + state;
			}
			if (postalCode.Length > 0)
			{
				contactInfo = contactInfo + " " + postalCode;
			}
			if (country.Length > 0)
			{
				contactInfo = contactInfo + " " + country;
			}
			if ( (addressLine1.Length > 0) || (addressLine2.Length > 0) || (city.Length > 0) || 
				(state.Length > 0) || (postalCode.Length > 0) || (country.Length > 0) )
			{
				contactInfo = contactInfo + "</P> ";
			}


			if (dayPhone.Length > 0)
			{
				contactInfo = contactInfo + "Day Phone: " + dayPhone + "<br>";
			}
			if (eveningPhone.Length > 0)
			{
				contactInfo = contactInfo +"Evening Phone: " + eveningPhone + "<br>";
			}
			if (faxNumber.Length > 0)
			{
				contactInfo = contactInfo + "Fax: " + faxNumber + "<br>";
			}
			if (pagerNumber.Length > 0)
			{
				contactInfo = contactInfo + "Pager: " + pagerNumber;
				// A PIN is shown only alongside a pager number, after " - ".
				if (pagerPin.Length > 0)
				{
					contactInfo = contactInfo + " - " + pagerPin;
				}
				contactInfo += "<br>";
			}
			if (mobileNumber.Length > 0)
			{
				contactInfo = contactInfo + "Mobile: " + mobileNumber + "<br>";
			}

			if (eMailAddress.Length > 0)
			{
				contactInfo = contactInfo + "Email Address: " + eMailAddress + "<br>";
			}

			// The block is added at most once: comments that already contain the heading are left
			// as they are, and nothing is added when the contact has no data. Existing comments
			// are separated from the block by an empty paragraph.
			int serviceIndex = serviceComments.IndexOf("Contact Information:");
			if ( (serviceIndex == -1) && (contactInfo.Length > 0) )
			{
				if (serviceComments.Length > 0)
				{
					serviceComments = serviceComments + "<P></P><P>Contact Information:</P> " + contactInfo;
				}
				else
				{
					serviceComments = "<P>Contact Information:</P> " + contactInfo;
				}

				oCustomerCall.Comments = serviceComments;
			}
		}
		else
		{//session has expired
			rc = HandleSessionExpiration();
		}
		#endregion
		return rc;
	}

	/// <summary>
	/// Returns the child's PrimaryKey property, or null when the child is missing, the value is
	/// null, or the lookup throws. Exceptions are shown in an error box instead of being thrown on.
	/// </summary>
	protected object GetChildDelegatePrimaryKey(string strChildDelegateMoniker)
	{
		object ReturnVal = null;

		try
		{
			VisualDelegate oChildDelegate = this.FindChild(strChildDelegateMoniker);
			if (oChildDelegate != null)
			{
				object Result = this.GetDelegateProperty(oChildDelegate, "PrimaryKey");
				if (Result != null)
				{
					ReturnVal = Result;
				}
			}
		}
		catch (Exception e)
		{
			OpenErrorBox(e);
		}

		return ReturnVal;
	}

	/// <summary>
	/// Calls the named child's OnValidate with no arguments. A missing child counts as Success.
	/// </summary>
	private Result ValidateChildControl(string sChildMonitor)
	{
		Result rc = Result.Success;

		VisualDelegate oChild = FindChild(sChildMonitor);
		if(oChild != null)
			return CallChildApplet(oChild,"OnValidate", new object[0]);

		return rc;
	}
		
	/// <summary>
	/// Returns the first ControlValues key ending with sName, in enumeration order, or an empty
	/// string when no key matches.
	/// </summary>
	private string GetControlName(string sName)
	{
		string sResult ="";
		System.Collections.IDictionaryEnumerator oEnumerator = this.VContext.ControlValues.GetEnumerator();
		if (oEnumerator != null)
		{
			while (oEnumerator.MoveNext())
			{
				if (oEnumerator.Key.ToString().EndsWith(sName)) 
				{
					sResult = oEnumerator.Key.ToString();
					break;
				}
			}
		}
	
		return sResult;
	}
	

	/// <summary>
	/// Saves again only when ProcessFlag holds true. A missing or false flag continues with
	/// Success. A non-bool value would make the cast throw.
	/// </summary>
	protected override Result CheckContinue()
	{
		Result rc = Result.Success;
	
		object o = GetStateValue("ProcessFlag");
		if (o != null)
		{
			if ((bool)o)
			{
				rc = SaveCustomerCall();
			}
		}
    
		return rc;
	}
}
}
