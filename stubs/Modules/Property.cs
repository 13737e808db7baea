// Stand-in for the Property module's address component (Welririx.Property.Address): one row of
// ADDRESS, and the address columns and tables it adds to a search.
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Property
{
	public interface IAddress : IComponent
	{
		int AddressKey { get; set; }
		Result GetSearchParams(string prefix, string commonID, DBOperativeCollection columns, DBOperativeCollection criteria, IAddress values, bool exact, bool required);
		Result AddTablesToSchema(SchemaLoader loader, string prefix, string commonID, ref CDBSchema schema);
	}

	[Table("ADDRESS")]
	public class Address : Component, IAddress
	{
		static readonly string[] s_Parts = { "StreetNumber", "StreetName", "City", "State", "Zip" };

		[Column("ADDRKEY", Key = true)]
		public int AddressKey { get; set; }

		[Column("STNO")]
		public string StreetNumber { get; set; }

		[Column("STNAME")]
		public string StreetName { get; set; }

		[Column("CITY")]
		public string City { get; set; }

		[Column("STATE")]
		public string State { get; set; }

		[Column("ZIP")]
		public string Zip { get; set; }

		/// <summary>Adds the address parts under the address's common id to the selected columns.
		/// The callers pass no criteria or values.</summary>
		public Result GetSearchParams(string prefix, string commonID, DBOperativeCollection columns, DBOperativeCollection criteria, IAddress values, bool exact, bool required)
		{
			foreach (string part in s_Parts)
				columns.Add(new IDOperativeByCommonID(prefix, commonID + "." + part));
			return Result.Success;
		}

		public Result AddTablesToSchema(SchemaLoader loader, string prefix, string commonID, ref CDBSchema schema)
		{
			return loader.AddToSchemaByCommonID(prefix, commonID, ref schema);
		}
	}
}
