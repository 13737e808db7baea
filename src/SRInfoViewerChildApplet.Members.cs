using Welririx.Core;

namespace Welririx.CRM
{
	/// <summary>
	/// The members of the service request viewer that its pieces use and none of them declares:
	/// the search flags, the state key of a changed request type, the account-inquiry right, a
	/// licence name and the monikers of the address and contact controls it hosts.
	/// </summary>
	public partial class SRInfoViewerChildApplet
	{
		/// <summary>
		/// A pending search of the hosted address or contact control (ProcessFlag bits).
		/// </summary>
		private const int FLAG_SEARCH_SERVICE_ADDRESS = 0x1;
		private const int FLAG_SEARCH_CUSTOMER_CONTACT = 0x2;

		private const string m_STATE_RequestTypeChanged = "RequestTypeChanged";

		/// <summary>
		/// The right to read a caller's billing account (the account-number right).
		/// </summary>
		private const int WACrmAccountInquire = 17415;

		private static readonly HostedControl addressAppletAdapter = new HostedControl("Welririx.Property.AddressFullApplet");
		private static readonly HostedControl contactAppletAdapter = new HostedControl("Welririx.Resources.ContactControlApplet");

		/// <summary>
		/// The names of the licences the viewer checks.
		/// </summary>
		private static class Strings
		{
			public static class StringLicenses
			{
				public const string CDR = "CDR";
			}
		}

		/// <summary>
		/// A control applet the viewer's page hosts, by moniker.
		/// </summary>
		private class HostedControl
		{
			public HostedControl(string moniker)
			{
				Moniker = moniker;
			}

			public string Moniker { get; private set; }
		}
	}

	/// <summary>
	/// Pages of the module that more than one applet opens.
	/// </summary>
	public static class Global
	{
		public const string SELECT_PARCEL_ADDRESS_INFOVIEWER = "SelectParcelAddressInfoviewer.aspx";
	}
}
