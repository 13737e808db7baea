// Namespaces that the module's using directives name and that no class of this build fills:
// declared here so that the directives stand as written.
namespace Welririx.Core.Data.Schema { }
namespace Welririx.Core.Data.Conversion { }
namespace Welririx.Core.Business.Statistics { }
namespace Welririx.Core.Business.DualCalendarSupport { }
namespace Welririx.Core.Business.DataProviders { }
namespace Welririx.Core.Strings { }
namespace Welririx.UI.Web.Events { }
namespace Welririx.UI.Web.Controls.API { }
namespace Welririx.CRM.Common { }
namespace Welririx.Core.Security { }
namespace Welririx.Core.GIS { }
namespace Welririx.Security.Authentication { }
namespace Welririx.Core.Collections { }
namespace Welririx.Core.UStatistics { }
namespace Welririx.Core.UserProfile { }
namespace Welririx.Core.IO { }
namespace Welririx.Core.Security.Encryption { }
namespace Welririx.UI.Web.DataServices { }
namespace Welririx.UI.Web.Utility { }
namespace Welririx.WorkManagement { }
namespace Welririx.Core.Correspondence { }
namespace Welririx.Billing { }
namespace Welririx.AssetManagement { }
