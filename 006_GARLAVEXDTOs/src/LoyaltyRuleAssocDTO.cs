using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// One LoyaltyRule per LoyaltyDiscountAssoc. ProgramId and DiscountId are taken from the
	/// GarlavexId of the Program and Rule references, and Updated is sent as RemoteSync.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "LoyaltyRules"),
	DTOXmlElement("LoyaltyRules", null, typeof(LoyaltyDiscountAssoc), "LoyaltyRule"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), "Program", "GarlavexId", "ProgramId"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), "Rule", "GarlavexId", "DiscountId"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), null, "Created", "Created"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(LoyaltyDiscountAssoc), null, "CentralSync", "CentralSync")]
	public class LoyaltyRuleAssocDTO : DTO { }
}
