/*
 * Detail applet that shows CRMInfo.ascx for one service request. SetDefaultValues seeds the
 * component list with a ServiceRequest. InitViewEx loads that request by the given key and, when
 * it exists, adds the request's primary customer call under the ID "CustomerCall" before handing
 * off to the base view setup. OnValidate always returns Success.
 */
using System;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM { 

public class CRMInfoApplet : Welririx.UI.Web.BrowserDetailApplet
{
	private int contKey;


	protected override string PageUrl
	{
		get
		{
			return PagePath + "/CRMInfo.ascx";
		}
	}

	/// <summary>
	/// Leaves the component list holding only a fresh ServiceRequest, under the ID InitViewEx looks
	/// up. Each step runs only if the one before it succeeded.
	/// </summary>
	protected override Result SetDefaultValues()
	{
		Result rc = Result.Success;
		rc = base.SetDefaultValues();
		if(rc.IsSuccess)
			rc = CompList.Clear();
		if(rc.IsSuccess)
			CompList.Add(NewComponent("Welririx.CRM.ServiceRequest"), "ServiceRequest");

		return rc;
	}

	protected override Result RetrieveStateSettings()
	{
		Result rc = base.RetrieveStateSettings();

		return rc;
	}


	protected override void SaveStateSettings(bool final)
	{
		base.SaveStateSettings(final);
	}

	protected override void CleanUpStateSettings()
	{
		base.CleanUpStateSettings();
	}
	
	/// <summary>
	/// The key may be an int or a numeric string, so 42 and "42" both load service request 42. Any
	/// other type opens a message box and returns NoDataFound without running the base setup. A
	/// null key skips loading.
	/// </summary>
	public override Result InitViewEx(object key, string id)
	{
		Result rc= Result.Success;

		if(key != null)
		{
			if (key is string || key is int)
			{
				contKey = Converter.CastToInt(key); 
			}
			else
			{
  				OpenMessageBox("Check the key's type."); 
				rc = Result.NoDataFound;
				return rc;			
			}

			IServiceRequest request = (IServiceRequest) CompList.GetByID("ServiceRequest");

			
			rc = request.Clear();

			if (rc.IsSuccess)
			{ 
				request.ServiceRequestNumber = contKey;
				rc = request.LoadByKey();

				// A missing request comes back as success with NoDataFound, so both checks are
				// needed before callers are looked up.
				if (rc.IsSuccess&&!rc.IsNoDataFound)
				{
					ICustomerCallCollection callers = (ICustomerCallCollection) NewComponent("Welririx.CRM.CustomerCallCollection", CurrentUser);

					if(callers == null)
						return rc;

					rc = callers.Clear();				
					if ( rc.IsSuccess)
					{ 						

						callers.ServiceRequest = contKey;
				
						rc = callers.Load();					
					}
					if ( rc.IsSuccess && ! rc.IsNoDataFound )
					{ 		
						// Only the first caller flagged as primary is added. If none is flagged,
						// no CustomerCall entry is added.
						foreach (ICustomerCall caller in callers)
						{ 
							if (caller.IsPrimaryCaller)
							{ 
								CompList.Add(caller, "CustomerCall");						
								break;
							}
						}
					}
				}				

			}		
		}
		
		// The base result replaces rc, so this is what the method returns.
		rc = base.InitViewEx(key,id);
		
		return rc;
	}

	public override Result OnValidate()
	{
		Result rc = Result.Success;
		return rc;	
	}
}
}
