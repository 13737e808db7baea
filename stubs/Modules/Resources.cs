// Stand-in for the Resources module's components: employees (EMPLOYEE), responsibilities (RESP)
// the responsibilities each employee holds (EMPRESP), contacts (CONTACT) and contractors (CONTRACTOR).
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources
{
	public interface IEmployeeBase : IComponent
	{
		string EmployeeID { get; set; }
	}

	public interface IEmployee : IEmployeeBase
	{
		/// <summary>The employee as a person: his names.</summary>
		IContact Contact { get; }
		bool IsInspector { get; set; }
		/// <summary>The day the employee leaves; none when not set.</summary>
		System.DateTime ExpireDate { get; set; }
		/// <summary>The employee's first and last names.</summary>
		string Name { get; }
	}

	[Table("EMPLOYEE")]
	public class Employee : Component, IEmployee
	{
		[Column("EMPID", Key = true, ID = true)]
		public string EmployeeID { get; set; }
		[Column("EMPFIRST")]
		public string FirstName { get; set; }
		[Column("EMPLAST")]
		public string LastName { get; set; }
		[Column("INSPECTOR")]
		public bool IsInspector { get; set; }
		[Column("EXPDATE")]
		public System.DateTime ExpireDate { get; set; }
		/// <summary>The employee's hourly rate.</summary>
		[Column("RATE")]
		public decimal Rate { get; set; }
		public string Name { get { return (FirstName + " " + LastName).Trim(); } }
		public IContact Contact { get { return new Contact { FirstName = FirstName, LastName = LastName }; } }

		Employee m_Supervisor;
		/// <summary>The employee who supervises this one.</summary>
		[Column("SUPERVISOR")]
		public IEmployee Supervisor { get { return m_Supervisor ?? (m_Supervisor = new Employee { AutoLoad = false }); } }

		/// <summary>An employee reads as his id.</summary>
		public override string ToString()
		{
			return EmployeeID;
		}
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

namespace Welririx.Resources
{
	/// <summary>A person's name parts, kept on their contact. As a component it is the identity of
	/// a contractor (CONTRACTOR): his contractor id, name and hourly rate.</summary>
	[Table("CONTRACTOR")]
	public class ContactIdentity : Component, IContactIdentity
	{
		readonly Contact m_Contact;
		public ContactIdentity() { m_Contact = new Contact(); }
		internal ContactIdentity(Contact contact) { m_Contact = contact; }
		[Column("IDKEY", Key = true)]
		public int IdentityKey { get; set; }
		[Column("CONTRACTORID", ID = true)]
		public string ContractorId { get; set; }
		[Column("NAME")]
		public string Name { get; set; }
		[Column("RATE")]
		public decimal ContractorRate { get; set; }
		public Result LoadByContractorId() { return LoadByID(); }
		public string Title { get { return m_Contact.Title; } set { m_Contact.Title = value; } }
		public string FirstName { get { return m_Contact.FirstName; } set { m_Contact.FirstName = value; } }
		public string MiddleName { get { return m_Contact.MiddleName; } set { m_Contact.MiddleName = value; } }
		public string LastName { get { return m_Contact.LastName; } set { m_Contact.LastName = value; } }
	}

	public interface IContact : IComponent
	{
		int ContactKey { get; set; }
		ContactIdentity Identity { get; }
		string AddressLine1 { get; set; }
		string AddressLine2 { get; set; }
		string City { get; set; }
		string State { get; set; }
		string PostalCode { get; set; }
		string Country { get; set; }
		string DayPhone { get; set; }
		string EveningPhone { get; set; }
		string MobileNumber { get; set; }
		string FaxNumber { get; set; }
		string PagerNumber { get; set; }
		string PagerPIN { get; set; }
		string EMailAddress { get; set; }
		Result Clear();
	}

	/// <summary>A person the agency deals with: a caller, an account holder (CONTACT).</summary>
	[Table("CONTACT")]
	public class Contact : Component, IContact
	{
		public Contact() { Identity = new ContactIdentity(this); }

		[Column("CONTACTKEY", Key = true)]
		public int ContactKey { get; set; }
		public ContactIdentity Identity { get; private set; }
		[Column("TITLE")]
		public string Title { get; set; }
		[Column("FIRSTNAME")]
		public string FirstName { get; set; }
		[Column("MIDDLENAME")]
		public string MiddleName { get; set; }
		[Column("LASTNAME")]
		public string LastName { get; set; }
		[Column("ADDR1")]
		public string AddressLine1 { get; set; }
		[Column("ADDR2")]
		public string AddressLine2 { get; set; }
		[Column("CITY")]
		public string City { get; set; }
		[Column("STATE")]
		public string State { get; set; }
		[Column("ZIP")]
		public string PostalCode { get; set; }
		[Column("COUNTRY")]
		public string Country { get; set; }
		[Column("DAYPHONE")]
		public string DayPhone { get; set; }
		[Column("EVEPHONE")]
		public string EveningPhone { get; set; }
		[Column("MOBILE")]
		public string MobileNumber { get; set; }
		[Column("FAX")]
		public string FaxNumber { get; set; }
		[Column("PAGER")]
		public string PagerNumber { get; set; }
		[Column("PAGERPIN")]
		public string PagerPIN { get; set; }
		[Column("EMAIL")]
		public string EMailAddress { get; set; }
	}
}
