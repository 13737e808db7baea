/*
 * Opens the intake instructions applet with a text argument and checks, once its page has loaded,
 * that the bound path ServiceRequest.RequestType.IntakeInstructions gives back that same text; no
 * fixture database is set up here.
 */
using Welririx.Core.Users;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.CRM.Tests
{
	public class IntakeInstructionsTests
	{
		[Fact]
		public void ShowsTheGivenInstructionsInTheBoundComponent()
		{
			AppletSession session = new AppletSession(new User("admin"));
			VisualApplet applet = session.Create("Welririx.CRM.IntakeInstructionsApplet");

			Assert.True(applet.Open("Ask for the street address.").IsSuccess);
			Assert.Equal("~/IntakeInstructions.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);

			object shown = Welririx.UI.Web.Controls.Binding.GetValue(applet.CompList, "ServiceRequest.RequestType.IntakeInstructions");
			Assert.Equal("Ask for the street address.", shown);
		}
	}
}
