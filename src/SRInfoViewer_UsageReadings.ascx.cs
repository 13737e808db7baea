using System;

namespace Welririx.CRM
{
	/// <summary>
    /// Summary description for Usage Readings Grid.
	/// </summary>
    public abstract class SRInfoViewer_UsageReadings : System.Web.UI.UserControl
	{
        /// <summary>
        /// The field name does not match the container id uccUsageReadingsGrid in the markup, so
        /// the container is not assigned to it.
        /// </summary>
        protected Welririx.UI.Web.Controls.UserControlContainer uccCostsGrid;

        
        private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
            
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
