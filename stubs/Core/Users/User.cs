// Stand-in for the platform's signed-in user. Sign-in is not rebuilt: the user named in Web.config
// (setting Welririx.User) is the one signed in.
using System.Configuration;

namespace Welririx.Core.Users
{
	public class User
	{
		public string Name { get; private set; }

		public User(string name)
		{
			Name = name;
		}

		/// <summary>The user named in the configuration, "admin" when none is named.</summary>
		public static User FromConfiguration()
		{
			return new User(ConfigurationManager.AppSettings["Welririx.User"] ?? "admin");
		}
	}
}
