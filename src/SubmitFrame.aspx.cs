namespace Welririx.CRM
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.Core;
	using Welririx.UI.Web.Controls;

	/// <summary>
	/// Page for submitting a file through its file input and button; it can also emit queued script
	/// blocks after the page markup.
	/// </summary>
	public class SubmitFrame : Welririx.UI.Web.Controls.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputFile XferFile;
		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		
		//------------------------------------------------
		// Append script command
		//------------------------------------------------
	    public void AddCommand(string cmd)
	    {
		    // Each call adds its own script block, and blocks are written out in the order they
		    // were added.
		    m_Cmd += "<script>" + cmd + "</script>\r\n";
	    }
		//------------------------------------------------

		private string m_Cmd = "";

		//------------------------------------------------
		// Output command to page in <script> tags.
		//------------------------------------------------
		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Scripts are written after the base markup, so they run after the elements they may
			// refer to have been rendered.
			base.Render(writer);
			if (m_Cmd != "")
				writer.Write(m_Cmd);
		}
		//------------------------------------------------

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// Drops any onsubmit handler added to the form, so the submit posts without
			// client-side form checks.
			Form.Attributes.Remove("onsubmit");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		//------------------------------------------------

		private void AddToDB(string msg, string rule)
		{
		}
		private void OutputMessage(string msg, string rule)
		{
		}
		//------------------------------------------------
		
		private void Submit1_ServerClick(object sender, System.EventArgs e)
		{
	
		}
	}
}
