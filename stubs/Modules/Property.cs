// Stand-in for the Property module's components: addresses (ADDRESS) and the address columns and
// tables they add to a search; parcels and properties with the addresses on them; the address
// control of a page.
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Property
{
	public interface IAddress : IComponent
	{
		int AddressKey { get; set; }
		bool IsEffective { get; }
		/// <summary>The address on one line: "100 Main Street, Springfield IL 62701".</summary>
		Result AsString(out string text);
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

		/// <summary>The street number as it sorts (a number).</summary>
		[Column("STNOSORT")]
		public int StreetNumberSortAs { get; set; }

		[Column("STNAME")]
		public string StreetName { get; set; }

		[Column("CITY")]
		public string City { get; set; }

		[Column("STATE")]
		public string State { get; set; }

		[Column("ZIP")]
		public string Zip { get; set; }

		[Column("EXPDATE")]
		public System.DateTime ExpireDate { get; set; }

		/// <summary>Not expired.</summary>
		public bool IsEffective
		{
			get { return ExpireDate == System.DateTime.MinValue || ExpireDate >= System.DateTime.Today; }
		}

		/// <summary>Reads the address's row first when only its key is set.</summary>
		public Result AsString(out string text)
		{
			if (AddressKey > 1 && !IsLoaded)
				LoadByKey();
			text = ((StreetNumber + " " + StreetName).Trim() + ", " + (City + " " + State + " " + Zip).Trim()).Trim(' ', ',');
			return Result.Success;
		}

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

namespace Welririx.Property
{
	/// <summary>The address control of a page: it hosts the address applet.</summary>
	public class AddressControl : Welririx.UI.Web.Controls.UserControlContainer
	{
		public AddressControl()
		{
			Moniker = "Welririx.Property.AddressFullApplet";
		}
	}
}

namespace Welririx.Property
{
	/// <summary>A parcel of land (PARCEL) and the addresses on it (PARCELADDR).</summary>
	public interface IParcel : IComponent
	{
		int ParcelKey { get; set; }
		string ParcelID { get; set; }
		/// <summary>The row version a load checks; 0 loads whatever is stored.</summary>
		int Version { get; set; }
		IAddressLinkCollection AddressParcelLinks { get; }
	}

	[Table("PARCEL")]
	public class Parcel : Component, IParcel
	{
		AddressLinkCollection<AddressParcelLink> m_Links;

		[Column("PARCELKEY", Key = true)]
		public int ParcelKey { get; set; }
		[Column("PARCELID", ID = true)]
		public string ParcelID { get; set; }
		public int Version { get; set; }

		/// <summary>The addresses on the parcel, loaded when first asked for.</summary>
		public IAddressLinkCollection AddressParcelLinks
		{
			get { return LoadChildren(ref m_Links, "Property", "AddressParcelLink.ParcelKey", ParcelKey); }
		}
	}

	/// <summary>A property (PROPERTY) and its addresses (PROPADDR).</summary>
	public interface IPropertyInformation : IComponent
	{
		int PropertyKey { get; set; }
		IAddressLinkCollection PropertyAddressLinks { get; }
	}

	[Table("PROPERTY")]
	public class PropertyInformation : Component, IPropertyInformation
	{
		AddressLinkCollection<PropertyAddressLink> m_Links;

		[Column("PROPKEY", Key = true)]
		public int PropertyKey { get; set; }

		public IAddressLinkCollection PropertyAddressLinks
		{
			get { return LoadChildren(ref m_Links, "Property", "PropertyAddressLink.PropertyKey", PropertyKey); }
		}
	}

	public interface IAddressParcelLink : IComponent
	{
		IAddress Address { get; }
	}

	public interface IPropertyAddressLink : IComponent
	{
		IAddress AddressKey { get; }
	}

	/// <summary>A link of an address to a parcel or a property.</summary>
	public abstract class AddressLink : Component
	{
		readonly Address m_Address = new Address();

		[Column("LINKKEY", Key = true)]
		public int LinkKey { get; set; }
		[Column("ADDRKEY")]
		public IAddress Address { get { return m_Address; } }
	}

	[Table("PARCELADDR")]
	public class AddressParcelLink : AddressLink, IAddressParcelLink
	{
		[Column("PARCELKEY")]
		public int ParcelKey { get; set; }
	}

	[Table("PROPADDR")]
	public class PropertyAddressLink : AddressLink, IPropertyAddressLink
	{
		[Column("PROPKEY")]
		public int PropertyKey { get; set; }
		public IAddress AddressKey { get { return Address; } }
	}

	/// <summary>The address links of a parcel or of a property.</summary>
	public interface IAddressLinkCollection : IComponentCollection
	{
		IComponent this[int index] { get; }
	}

	public class AddressLinkCollection<T> : ComponentCollection<T>, IAddressLinkCollection where T : AddressLink, new()
	{
		IComponent IAddressLinkCollection.this[int index] { get { return this[index]; } }
	}
}
