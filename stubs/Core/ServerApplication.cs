// Stand-in for the platform's application services (Welririx.Core.ServerApplication).
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Users;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		/// <summary>The named queries of a moniker, from the application's Queries.xml.</summary>
		public static Result GetQueries(string moniker, out QueryList queries)
		{
			return DataServices.GetQueries(moniker, out queries);
		}

		public static SchemaLoader GetSchemaLoader(CDBProvider provider)
		{
			return new SchemaLoader(provider);
		}

		/// <summary>Makes the component a moniker names, for a user. The callers pass no context.</summary>
		public static IComponent NewComponent(string moniker, object context, User user)
		{
			IComponent component = Monikers.Create(moniker) as IComponent;
			if (component != null)
				component.CurrentUser = user;
			return component;
		}
	}
}
