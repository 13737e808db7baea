/*
 * Web user control holding the grid gdPlantEquipmentUsage; OnInit wires an empty Page_Load handler
 * before the base initialization.
 */
namespace Welririx.CRM
{
	public class PlantEquipmentUsage : System.Web.UI.UserControl
	{
		protected UI.Web.Controls.Grid gdPlantEquipmentUsage;

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		  override protected void OnInit(System.EventArgs e)
		  {
				InitializeComponent();
				base.OnInit(e);
		  }
		
		  private void InitializeComponent()
		  {
				this.Load += new System.EventHandler(this.Page_Load);
		  }
	}
}
