/*
 * Flattens a party's contact details (account number, first and last name, company, email, phone,
 * cell, fax and address) into one summary that can be built from a Person, another summary or a
 * Location, and turned back into a Person, Customer or Location. The constructors and the Person
 * conversion go through private static copy helpers, each of which does nothing when either side
 * is null. Name is not stored: it is derived from the first and last names with the company name
 * as fallback, and writes to it are refused. CompareParties tests two summaries field by field.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary information about a Customer, Supplier, Contact or other external party (business or person)
	/// </summary>
	public class PartySummary : Entity
	{
		private BusinessString _accountNumber;
		private BusinessString _firstName;
		private BusinessString _lastName;
		private BusinessString _companyName;
		private Email _email;
		private Phone _phone;
		private Phone _cell;
		private Phone _fax;
		private Address _address;

		public PartySummary(Person person)
		{
			CopyPersonToParty(person, this); 
		}
		public PartySummary(PartySummary party)
		{
			CopyPartyToParty(party, this);
		}
		/// <summary>
		/// The location constructor skips the identity and account data that the other constructors
		/// copy; see CopyLocationToParty.
		/// </summary>
		public PartySummary(Location location)
		{
			// A location carries no account number, cell or Garlavex id, so those come out empty
			// or zero.
			CopyLocationToParty(location, this);
		}

		public PartySummary(){}

		/// <summary>
		/// The Cutomer/Supplier/Party account number
		/// </summary>
		public BusinessString AccountNumber
		{
			set{ _accountNumber = value; }
			get{ return _accountNumber; }
		}
		/// <summary>
		/// The full name of the Customer/Supplier/Party
		/// </summary>
		override public BusinessString Name
		{
			// No field changes here: the rejected value is only formatted into an error log entry,
			// so Name always stays derived from the other fields.
			set
			{
				string name = (string)value;
				string message = string.Format("Attempting to set Party Name to '{0}' not Allowed!", name);
				Logger.LogError(Logger.Logs.SYSTEM, "PartySummary.Name()", "{NoSetName}", this, message);
			}
			// Only when the full name built from FirstName and LastName is null or empty does
			// CompanyName take over, so a summary holding just a company such as "Acme" still
			// reads back "Acme"; each read returns a new BusinessString.
			get
			{
				BusinessString n = StrUtil.CreateFullName(_firstName, _lastName);
				string name = (string)n;
				if(name == null || name.Length < 1)
					name = (string)this._companyName;

				return new BusinessString(name);
			}
		}

		/// <summary>
		/// The contact person's or persons' first name
		/// </summary>
		public BusinessString FirstName
		{
			set{ _firstName = value;}
			get{ return _firstName;}
		}
		/// <summary>
		/// The contact person's or persons' last name
		/// </summary>
		public BusinessString LastName
		{
			set{ _lastName = value;}
			get{ return _lastName;}
		}
		/// <summary>
		/// The contact company
		/// </summary>
		public BusinessString CompanyName
		{
			set{ _companyName = value;}
			get{ return _companyName;}
		}
		/// <summary>
		/// The contact person's or business' email
		/// </summary>
		public Email EMail
		{
			set{ _email = value;}
			get{ return _email;}
		}
		/// <summary>
		/// The home or business phone number
		/// </summary>
		public Phone Phone
		{
			set{ _phone = value;}
			get{ return _phone;}
		}
		/// <summary>
		/// The contact's cellular or mobile number
		/// </summary>
		public Phone Cell
		{
			set{ _cell = value;}
			get{ return _cell;}
		}
		/// <summary>
		/// The contact's/business' fax number
		/// </summary>
		public Phone Fax
		{
			set{ _fax = value;}
			get{ return _fax;}
		}
		/// <summary>
		/// The primary address for the contact
		/// </summary>
		public Address Address
		{
			set{ _address = value;}
			get{ return _address;}
		}
		/// <summary>
		/// Creates a new Customer object 
		/// </summary>
		/// <returns></returns>
		public Customer CreatePartyCustomer()
		{
			// The Customer from the registry factory is assigned to a Person variable, so it is
			// filled by the same copy as CreatePartyPerson.
			Customer person = BusinessRegistry.Factory.CreateCustomer();
			Person p = person;
			CreateAPartyPerson(p);
			
			return person;
		}
		/// <summary>
		/// Creates a simple Person object (contact)
		/// </summary>
		/// <returns></returns>
		public Person CreatePartyPerson()
		{
			// Unlike CreatePartyCustomer, the Person here is constructed directly rather than
			// through the registry factory.
			Person person = new Person();
			CreateAPartyPerson(person);
			
			return person;
		}
		/// <summary>
		/// Builds a Location for the given party id from this summary's Address and copies the
		/// names, company, email, phone and fax; cell and account number are not carried over.
		/// </summary>
		public Location CreatePartyLocation(BusinessId partyId)
		{
			Location location = new Location(partyId, Address);
			if (location != null)
			{
				location.FirstName	 = StrUtil.Copy((string)FirstName);
				location.LastName	 = StrUtil.Copy((string)LastName);
				location.CompanyName = BusinessString.Copy(CompanyName);
				location.EMail		 = Email.Copy(EMail);
				location.Phone		 = Phone.Copy(Phone);
				location.Fax		 = Phone.Copy(Fax);
			}

			return location;
		}

		/// <summary>
		/// Transfers the Party Summary information to the Person object
		/// </summary>
		/// <param name="person"></param>
		protected void CreateAPartyPerson(Person person)
		{
			// Protected so that derived types can fill a Person from the summary's data the same
			// way.
			CopyPartyToPerson(this, person);
		}

		#region SharedData

		private static void CopyPartyToPerson(PartySummary partyFrom, Person personTo)
		{
			if (partyFrom != null && personTo != null)
			{
				// Identity fields are copied along with the contact data, so the resulting Person
				// carries this summary's Id, GarlavexId and GlobalId.
				personTo.Id = BusinessId.Copy(partyFrom.Id);
				personTo.GarlavexId = BusinessId.Copy(partyFrom.GarlavexId);
				personTo.GlobalId = BusinessString.Copy(partyFrom.GlobalId);
				personTo.AccountNumber = BusinessString.Copy(partyFrom.AccountNumber);

				personTo.FirstName = BusinessString.Copy(partyFrom.FirstName);
				personTo.LastName = BusinessString.Copy(partyFrom.LastName);
				personTo.CompanyName = BusinessString.Copy(partyFrom.CompanyName);
		
				personTo.EMail = Email.Copy(partyFrom.EMail);
				personTo.Phone = Phone.Copy(partyFrom.Phone);
				personTo.Cell = Phone.Copy(partyFrom.Cell);
				personTo.Fax = Phone.Copy(partyFrom.Fax);

				personTo.Address = Address.Copy(partyFrom.Address);
			}
		}

		/// <summary>
		/// Mirror of CopyPartyToPerson, used by the Person constructor; it reads the same thirteen
		/// fields from the Person.
		/// </summary>
		private static void CopyPersonToParty(Person personFrom, PartySummary partyTo)
		{
			if (personFrom != null && partyTo != null)
			{
				partyTo.Id			= BusinessId.Copy(personFrom.Id);	
				partyTo.GarlavexId		= BusinessId.Copy(personFrom.GarlavexId);
				partyTo.GlobalId	= BusinessString.Copy(personFrom.GlobalId);
				partyTo.AccountNumber = BusinessString.Copy(personFrom.AccountNumber);

				partyTo.FirstName	= BusinessString.Copy(personFrom.FirstName);
				partyTo.LastName	= BusinessString.Copy(personFrom.LastName);
				partyTo.CompanyName = BusinessString.Copy(personFrom.CompanyName);
		
				partyTo.EMail		= Email.Copy(personFrom.EMail);
				partyTo.Phone		= Phone.Copy(personFrom.Phone);
				partyTo.Cell		= Phone.Copy(personFrom.Cell);
				partyTo.Fax			= Phone.Copy(personFrom.Fax);

				partyTo.Address		= Address.Copy(personFrom.Address);
			}
		}

		/// <summary>
		/// Used by the copy constructor; every field of the source, identity included, is copied to
		/// the new summary.
		/// </summary>
		private static void CopyPartyToParty(PartySummary partyFrom, PartySummary partyTo)
		{
			if (partyFrom != null && partyTo != null)
			{
				partyTo.Id			= BusinessId.Copy(partyFrom.Id);	
				partyTo.GarlavexId		= BusinessId.Copy(partyFrom.GarlavexId);
				partyTo.GlobalId	= BusinessString.Copy(partyFrom.GlobalId);
				partyTo.AccountNumber = BusinessString.Copy(partyFrom.AccountNumber);

				partyTo.FirstName	= BusinessString.Copy(partyFrom.FirstName);
				partyTo.LastName	= BusinessString.Copy(partyFrom.LastName);
				partyTo.CompanyName = BusinessString.Copy(partyFrom.CompanyName);
		
				partyTo.EMail		= Email.Copy(partyFrom.EMail);
				partyTo.Phone		= Phone.Copy(partyFrom.Phone);
				partyTo.Cell		= Phone.Copy(partyFrom.Cell);
				partyTo.Fax			= Phone.Copy(partyFrom.Fax);

				partyTo.Address		= Address.Copy(partyFrom.Address);
			}
		}
		
		private static void CopyLocationToParty(Location locationFrom, PartySummary partyTo)
		{
			if (locationFrom != null && partyTo != null)
			{
				// The Id comes from the location's PartyId, so the summary identifies the owning
				// party rather than the location; GlobalId is not assigned here.
				partyTo.Id = BusinessId.Copy(locationFrom.PartyId);
				// Zero marks the summary as having no Garlavex id of its own.
				partyTo.GarlavexId = new BusinessId(0);
				// A location supplies no account number, so it is cleared rather than copied.
				partyTo.AccountNumber = null;

				partyTo.FirstName = new BusinessString(locationFrom.FirstName);
				partyTo.LastName = new BusinessString(locationFrom.LastName);
				partyTo.CompanyName = BusinessString.Copy(locationFrom.CompanyName);
				
				partyTo.EMail = Email.Copy(locationFrom.EMail);
				partyTo.Phone = Phone.Copy(locationFrom.Phone);
				partyTo.Cell = null;
				partyTo.Fax = Phone.Copy(locationFrom.Fax);

				// Location is assigned to an Address variable, so the location's own address
				// fields become the summary's Address.
				Address a = locationFrom;
				partyTo.Address = Address.Copy(a);
			}
		}

		/// <summary>
		/// Both null counts as equal and exactly one null as unequal; otherwise eight contact
		/// fields are compared in order and the first mismatch returns false. Id, GarlavexId,
		/// GlobalId and Address are not compared, so summaries of different records with the same
		/// contact details are equal.
		/// </summary>
		public static bool CompareParties(PartySummary party1, PartySummary party2)
		{
			if (party1 != null && party2 != null)
			{
				if(!BusinessType.Compare(party1.AccountNumber, party2.AccountNumber))
					return false;
				if(!BusinessType.Compare(party1.FirstName, party2.FirstName))
					return false;
				if(!BusinessType.Compare(party1.LastName, party2.LastName))
					return false;
				if(!BusinessType.Compare(party1.CompanyName, party2.CompanyName))
					return false;
				if(!BusinessType.Compare(party1.EMail, party2.EMail))
					return false;
				if(!BusinessType.Compare(party1.Phone, party2.Phone))
					return false;
				if(!BusinessType.Compare(party1.Cell, party2.Cell))
					return false;
				if(!BusinessType.Compare(party1.Fax, party2.Fax))
					return false;

				// Reached only when all eight compared fields matched.
				return true;
			}
			else if(party1 == null && party2 == null)
				return true;
			else
				return false;
		}
		#endregion //SharedData
	}
}
