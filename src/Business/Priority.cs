using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>
	/// How urgent a service request is, by code.
	/// </summary>
	public interface IPriority : IComponent
	{
		string Code { get; set; }
	}

	[Table("PRIORITY")]
	public class Priority : Component, IPriority
	{
		[Column("CODE", Key = true)]
		public string Code { get; set; }
	}
}
