// Stand-in for the Resources module's components: employees (EMPLOYEE), responsibilities (RESP)
// and the responsibilities each employee holds (EMPRESP).
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources
{
	public interface IEmployee : IComponent
	{
		string EmployeeID { get; set; }
	}

	[Table("EMPLOYEE")]
	public class Employee : Component, IEmployee
	{
		[Column("EMPID", Key = true, ID = true)]
		public string EmployeeID { get; set; }
	}

	public interface IResponsibility : IComponent
	{
		string Code { get; set; }
	}

	[Table("RESP")]
	public class Responsibility : Component, IResponsibility
	{
		[Column("RESP", Key = true)]
		public string Code { get; set; }
	}

	[Table("EMPRESP")]
	public class EmployeeResponsibility : Component
	{
		readonly Employee m_Employee = new Employee();
		readonly Responsibility m_Responsibility = new Responsibility();

		[Column("EMPRESPKEY", Key = true)]
		public int EmployeeResponsibilityKey { get; set; }

		[Column("EMPID")]
		public IEmployee Employee { get { return m_Employee; } }

		[Column("RESP")]
		public IResponsibility Responsibility { get { return m_Responsibility; } }
	}
}
