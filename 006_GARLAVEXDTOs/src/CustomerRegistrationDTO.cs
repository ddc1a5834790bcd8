using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	// Customers registered away from the store, one Customer element each, read with the element
	// names of the Central customers document. No Id is read, so every Customer is saved as new.
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "Customers"),
	DTOXmlElement("Customers", null, typeof(Customer), "Customer"),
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
	DTOXmlMap(typeof(Customer), null, "SignupSource", "SignupSource"),
	DTOXmlMap(typeof(Customer), null, "Created", "Created")]
	public class CustomerRegistrationDTO : DTO { }
}
