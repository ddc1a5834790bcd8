using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Supplier.
	/// </summary>
	public class Supplier:Entity
	{
		private BusinessString       _name;
		private BusinessString       _contactName;
		private BusinessString       _address1;
		private BusinessString       _address2;
		private BusinessString       _city;
		private BusinessString       _state;
		private BusinessString       _zip;
		private BusinessString       _country;
		private BusinessString       _phoneNumber;
		private BusinessString       _faxNumber;
		private BusinessString       _emailAddress;
		private BusinessString       _taxNumber;  // government tax identification number
		private BusinessString       _code;

		// ERP VendorID needed for POs
		private double               _vendorId;
		private BusinessId           _sbaVendorId;

		/// <summary>
		/// The supplier's full name. (e.g.  Microsoft Corporation)
		/// </summary>
		public override BusinessString Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Supplier's contact name.
		/// </summary>
		public BusinessString ContactName
		{
			get { return _contactName; }
			set { _contactName = value; }
		}

		/// <summary>
		/// Address1
		/// </summary>
		public BusinessString Address1
		{
			get { return _address1; }
			set { _address1 = value; }
		}

		/// <summary>
		/// Address2
		/// </summary>
		public BusinessString Address2
		{
			get { return _address2; }
			set { _address2 = value; }
		}

		/// <summary>
		/// City
		/// </summary>
		public BusinessString City
		{
			get { return _city; }
			set { _city = value; }
		}

		/// <summary>
		/// State
		/// </summary>
		public BusinessString State
		{
			get { return _state; }
			set { _state = value; }
		}

		/// <summary>
		/// Zip code
		/// </summary>
		public BusinessString Zip
		{
			get { return _zip; }
			set { _zip = value; }
		}

		/// <summary>
		/// Country (e.g. "USA")
		/// </summary>
		public BusinessString Country
		{
			get { return _country; }
			set { _country = value; }
		}

		/// <summary>
		/// Phone number
		/// </summary>
		public BusinessString PhoneNumber
		{
			get { return _phoneNumber; }
			set { _phoneNumber = value; }
		}

		/// <summary>
		/// Fax number.
		/// </summary>
		public BusinessString FaxNumber
		{
			get { return _faxNumber; }
			set { _faxNumber = value; }
		}

		/// <summary>
		/// Supplier's email address.
		/// </summary>
		public BusinessString EmailAddress
		{
			get { return _emailAddress; }
			set { _emailAddress = value; }
		}

		/// <summary>
		/// Government tax id number.
		/// </summary>
		public BusinessString TaxNumber
		{
			get { return _taxNumber; }
			set { _taxNumber = value; }
		}

		/// <summary>
		/// Industry specific Supplier code (e.g. "123456" assigned by some big department stores to their suppliers.)
		/// </summary>
		public BusinessString Code
		{
			get { return _code; }
			set { _code = value; }
		}

		/// <summary>
		/// Supplier's ERP-specific vendor id.
		/// </summary>
		public double VendorId
		{
			get { return _vendorId; }
			set { _vendorId = value; }
		}

		/// <summary>
		/// Supplier's SBA vendor id.
		/// </summary>
		public BusinessId SbaVendorId
		{
			get { return _sbaVendorId; }
			set { _sbaVendorId = value; }
		}

		/// <summary>
		/// Every string field starts as an empty BusinessString rather than null, so callers can
		/// read Value without a null check.
		/// </summary>
		public Supplier()
		{
			_name = new BusinessString();
			_contactName = new BusinessString();
			_address1 = new BusinessString();
			_address2 = new BusinessString();
			_city = new BusinessString();
			_state = new BusinessString();
			_zip = new BusinessString();
			_country = new BusinessString();
			_phoneNumber = new BusinessString();
			_faxNumber = new BusinessString();
			_emailAddress = new BusinessString();
			_taxNumber = new BusinessString();
			_code = new BusinessString();
			_sbaVendorId = new BusinessId();
		}
	}
}
