// Stand-in for the Correspondence module's components: the correspondence process setups
// (CORRSETUP) that a request type sends its letters by.
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.Correspondence
{
	public interface ICorrespondenceProcessSetup : IComponent
	{
		int CorrespondenceProcessSetupKey { get; set; }
		string Name { get; set; }
		Result GetCorrespondenceProcessSetupByName(string name);
	}

	[Table("CORRSETUP")]
	public class CorrespondenceProcessSetup : Component, ICorrespondenceProcessSetup
	{
		[Column("SETUPKEY", Key = true)]
		public int CorrespondenceProcessSetupKey { get; set; }
		[Column("NAME", ID = true)]
		public string Name { get; set; }

		public Result GetCorrespondenceProcessSetupByName(string name)
		{
			Name = name;
			return LoadByID();
		}
	}
}
