/*
 * Backs the modal knowledge base entry page: it loads one entry by key, shows the controls that
 * suit the entry's type, tidies file locations, opens locations in a browser window and saves.
 * SetDefaultValues puts one KnowledgeBase component into CompList under the key "KnowledgeBase",
 * and each handler fetches it from there. A missing component is treated as an expired session,
 * which shows a message and closes the view. InitView must run first to load the entry and open
 * the window, and InitialLoad then sets control visibility from the loaded type.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.LogAndTrace;
using Welririx.Core.Business;
using Welririx.Core.Diagnostics;
using Welririx.Threading;
using Welririx.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Report;

namespace Welririx.CRM
{	
	public class KnowledgeBaseSetupApplet : Welririx.UI.Web.ChildVisualApplet
	{			
		//applet moniker
		private	 const		string		m_KnowledgeBase							= "KnowledgeBase";
		private const		string		m_Moniker_KnowledgeBase					= "Welririx.CRM.KnowledgeBase";

		 
		protected override string PageUrl
		{
			get {return PagePath + "/KnowledgeBaseSetup.aspx";}
		}


		/// <summary>
		/// Sets applet default values.
		/// </summary>
		/// <returns>Result</returns>
		protected override Result SetDefaultValues()
    	{
			Result result = Result.Success;
			
			result = base.SetDefaultValues();

			if(result.IsSuccess)
                result = CompList.Clear();

			// Added only after the clear succeeds; this is the component every handler looks up by
			// m_KnowledgeBase.
			if(result.IsSuccess)
            	CompList.Add(NewComponent(m_Moniker_KnowledgeBase, CurrentUser), m_KnowledgeBase);

			return result;
		}

        /// <summary>
        /// Clean Up State-(ViewState) Settings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("CurrentPage");
        }

		public override Result InitView(object oKey)
		{
			Result result = Result.Success;

			int nKey = Converter.CastToInt(oKey);
			IKnowledgeBase knowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);

			if (knowledgeBase == null)
			{
				result =HandleSessionExpiration();
			}
			else
			{
								
				result = knowledgeBase.Clear();
				if (result.IsSuccess)
				{
					// Category auto-loading is turned off for LoadByKey, and the category is
					// loaded explicitly next, but only when the entry was found.
					knowledgeBase.Category.AutoLoad = false;
					knowledgeBase.KnowledgeBaseKey = nKey;
					result =knowledgeBase.LoadByKey();

					if (result.IsSuccess && !result.IsNoDataFound)
						result = knowledgeBase.Category.Load();

					// The window opens only when both loads succeed with data; for an unknown key
					// the no-data Result is returned and no window is shown.
					if(result.IsSuccess && !result.IsNoDataFound)
					{
						SaveStateValue("CurrentPage", "KnowledgeBaseSetup.aspx");
						result = OpenModalWindow(PageUrl,650,536,"Knowledge Base Entry");			
					}
				}
			}

			return result;

		}

		/// <summary>
		/// Initial load of the applet. Called after SetDefaultValues().
		/// </summary>
		/// <returns>Result</returns>
		protected override Result InitialLoad()
		{
			
			Result result = Result.Success;

			result = base.InitialLoad();

			// Sets the first control layout from the type of the loaded entry.
			if(result.IsSuccess)
				result = OnTypeChange();

			return result; 
		}
	
		/// <summary>
		/// Open url.
		/// </summary>
		/// <returns>Result</returns>
		public Result OnOpenLocation()
		{

			Result result = Result.Success;
			IKnowledgeBase knowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);

			if (knowledgeBase != null)
			{
				Type typeKB = (Type)knowledgeBase.Type;
				string strLocation =GetControlValue("ebLocation") as string;
				// Only Html, Document and Image entries with a non-empty location open in an 800
				// by 600 child browser; Text entries do nothing.
				if (( typeKB== Type.Html || typeKB==Type.Document || typeKB == Type.Image) && (strLocation != null && strLocation.Length >0))
					result =VContext.Page.AddCommand(new CmdOpenChildBrowser(strLocation,800,600 )); 
			}
			else
			{
				result =HandleSessionExpiration();
			}

			return result;
		}

		public Result OnValidateLocation()
		{
			Result result = Result.Success;
			IKnowledgeBase knowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);

			if (knowledgeBase != null)
			{
				Type typeKB = (Type)knowledgeBase.Type;
				string strLocation =GetControlValue("ebLocation") as string;
				// Only Document and Image locations are rewritten: backslashes become slashes, one
				// leading slash is dropped, and KnowledgeBase/ is prefixed unless the text already
				// starts with that name in any case. So \docs\a.pdf becomes
				// KnowledgeBase/docs/a.pdf, while knowledgebase\a.pdf becomes knowledgebase/a.pdf.
				if ((typeKB==Type.Document || typeKB == Type.Image) && (strLocation != null && strLocation.Length >0))
				{
					//Change \ to / in the filename in text box if exists.
					strLocation = strLocation.Replace(@"\",@"/");

                    //Remove / from begin of location
					if (strLocation[0] == '/')
					{
						strLocation = strLocation.Substring(1);
					}

					string strTemp = strLocation.ToLower();
					// A result other than 0 also covers the name appearing later in the path, and
					// that path gets the prefix too.
					int nIndex=strTemp.IndexOf("knowledgebase");

					//If KnowledgeBase is not at front, add it to the front of location
					if (nIndex != 0)
					{
						strLocation = "KnowledgeBase/" + strLocation;
					}


					result = SetControlValue("ebLocation",strLocation);
				}

			}
			else
			{
				result =HandleSessionExpiration();
			}				

			return result;

		}

		/// when changed type from type dropdown box
		public Result OnTypeChange()
		{

			Result result = Result.Success;
			IKnowledgeBase knowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);

			if (knowledgeBase != null)
			{
				// The type is read from the component, not from the dropdown, so the layout
				// follows whatever the component holds when the event runs.
				Type typeKB = (Type)knowledgeBase.Type;
				result =SwapDataControl(typeKB);
			}
			else
			{
   				result=HandleSessionExpiration();
			}				

			return result;
		}

		public Result OnSaveKnowledgeBase()
		{
			
			Result result = Result.Success;
			IKnowledgeBase knowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);

			if (knowledgeBase != null)
			{
				// The modal view closes only after a successful update; if the update fails, the
				// window stays open and the failure is returned.
				result = knowledgeBase.Update();
				if(result.IsSuccess)
					result = CloseModalView();
			}
			else
			{
   				result = HandleSessionExpiration();
			}				

			return result;
		}


		/// <summary>
		/// Queues visibility and enabled commands per type: Document and Image show ebLocation and
		/// btnOpenFile, Html shows ebLocation and btnOpenURL, Text shows only htmText with both
		/// buttons disabled, and any other value hides all of them. The first command assigns the
		/// Result, and the rest are added to it with +=.
		/// </summary>
		private Result SwapDataControl(Type typeKB)
		{
			Result result = Result.Success;

			if (typeKB == Type.Document || typeKB == Type.Image)
			{
				result = Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("htmText", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("ebLocation", "Visible", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "enabled", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "visible", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "enabled", true));
			}
			else if (typeKB == Type.Html)
			{
				result = Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("htmText", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("ebLocation", "Visible", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "visible", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "enabled", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "enabled", true));
			}
			else if (typeKB == Type.Text)
			{
				result = Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("htmText", "visible", true));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("ebLocation", "Visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "enabled", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "enabled", false));
			}

			else
			{
				result = Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("htmText", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("ebLocation", "Visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenURL", "enabled", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "visible", false));
				result += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetControlAttribute("btnOpenFile", "enabled", false));
			}


			return result;
		}

		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;
			
			// The view is closed only if the message box succeeds.
			result = OpenMessageBox("Your session has expired.");

			if(result.IsSuccess)
				result = CloseView();

			return result;
		}
	}
}
