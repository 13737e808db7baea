// Namespaces that the module's using directives name and that no class of this build fills:
// declared here so that the directives stand as written.
namespace Welririx.Core.Data { }
namespace Welririx.Core.Data.Schema { }
