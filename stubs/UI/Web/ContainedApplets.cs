// Stand-in for the platform's contained applets (Welririx.UI.Web.ContainedVisualApplet): an applet
// that shows its user control inside a container of its parent's page, or as a window of its own.
using Welririx.Core;

namespace Welririx.UI.Web
{
	public abstract class ContainedVisualApplet : ChildVisualApplet
	{
		/// <summary>Runs a method of the applet that holds this one (none: nothing to run).</summary>
		public Result CallParentDelegate(string method, params object[] args)
		{
			return ParentApplet == null ? Result.Success : ParentApplet.Execute(method, args);
		}
	}
}
