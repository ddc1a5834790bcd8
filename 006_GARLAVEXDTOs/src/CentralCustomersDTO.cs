/*
 * Serializes customers under a Customers root, one Customer element each. Each Customer nests a
 * Notes list built from its NotesHistory collection, with one Note per NoteHistory. Address fields
 * are read through the Address reference and flattened onto the Customer element, so Address1
 * becomes Address beside City, State, Zip and Country.
 */
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	// Several names change on the way out: AccountNumber becomes AccountNum, FirstName and
	// LastName become FName and LName, IsTaxExempt becomes TaxExempt, LoyaltyBalance becomes
	// LoyaltyAmount and Updated becomes RemoteSync. Notes carry only Created, Title and Message.
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "Customers"),
	DTOXmlElement("Customers", null, typeof(Customer), "Customer"),
	DTOXmlElement("Customer", "NotesHistory", typeof(EntityCollection), "Notes"),
	DTOXmlElement("Notes", "[]", typeof(NoteHistory), "Note"),
	DTOXmlMap(typeof(Customer), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(Customer), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(Customer), null, "AccountNumber", "AccountNum"),
	DTOXmlMap(typeof(Customer), null, "FirstName", "FName"),
	DTOXmlMap(typeof(Customer), null, "LastName", "LName"),
	DTOXmlMap(typeof(Customer), null, "CompanyName", "Company"),
	DTOXmlMap(typeof(Customer), null, "Phone", "Phone"),
	DTOXmlMap(typeof(Customer), null, "EMail", "EMail"),
	DTOXmlMap(typeof(Customer), "Address", "Address1", "Address"),
	DTOXmlMap(typeof(Customer), "Address", "City", "City"),
	DTOXmlMap(typeof(Customer), "Address", "State", "State"),
	DTOXmlMap(typeof(Customer), "Address", "Zip", "Zip"),
	DTOXmlMap(typeof(Customer), "Address", "Country", "Country"),
	DTOXmlMap(typeof(Customer), null, "PriceLevel", "PriceLevel"),
	DTOXmlMap(typeof(Customer), null, "IsTaxExempt", "TaxExempt"),
	DTOXmlMap(typeof(Customer), null, "LoyaltyCardNumber", "LoyaltyCardNumber"),
	DTOXmlMap(typeof(Customer), null, "LoyaltyBalance", "LoyaltyAmount"),
	DTOXmlMap(typeof(Customer), null, "LoyaltyPoints", "LoyaltyPoints"),
	DTOXmlMap(typeof(Customer), null, "SignupSource", "SignupSource"),
	DTOXmlMap(typeof(Customer), null, "Created", "Created"),
	DTOXmlMap(typeof(Customer), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(Customer), null, "CentralSync", "CentralSync"),
	DTOXmlMap(typeof(NoteHistory), null, "Created", "Created"),
	DTOXmlMap(typeof(NoteHistory), null, "Title", "Title"),
	DTOXmlMap(typeof(NoteHistory), null, "Message", "Message")]
	public class CentralCustomersDTO : DTO { }
}
