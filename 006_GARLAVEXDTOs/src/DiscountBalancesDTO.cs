/*
 * Sends one DiscountBalance per CustomerRuleAssoc under a DiscountBalances root. CustomerId and
 * ItemId are taken from the GarlavexId of the Customer and Product references rather than from the
 * association's own ids.
 */
using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Balance travels as Amount, QtyBalance as Quantity, LastPurchased as LastPurchase, RuleId as
	/// DiscountId and Updated as RemoteSync.
	/// </summary>
	[DTOXmlElement(null, null, null, "DiscountBalances"),
	DTOXmlElement("DiscountBalances", null, typeof(CustomerRuleAssoc), "DiscountBalance"),
	DTOXmlMap(typeof(CustomerRuleAssoc), "Customer", "GarlavexId", "CustomerId"),
	DTOXmlMap(typeof(CustomerRuleAssoc), "Product", "GarlavexId", "ItemId"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "Balance", "Amount"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "CentralSync", "CentralSync"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "Created", "Created"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "RuleId", "DiscountId"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "LastPurchased", "LastPurchase"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "QtyBalance", "Quantity"),
	DTOXmlMap(typeof(CustomerRuleAssoc), null, "Updated", "RemoteSync"),
	DTOXmlNamespace]
	public class DiscountBalancesDTO : DTO { }
}
