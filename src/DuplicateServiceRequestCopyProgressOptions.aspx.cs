/*
 * The page's load handler does nothing, so this code-behind adds no logic beyond what it inherits
 * from the Welririx page base.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.AccessControl;
using Welririx.Core.SQL;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
public class DuplicateServiceRequestCopyProgressOptions : Welririx.UI.Web.Controls.Page
{
	protected void Page_Load(object sender, System.EventArgs e)
	{}
	
}
}
