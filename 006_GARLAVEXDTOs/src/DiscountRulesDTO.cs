using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	// Each DiscountRule element nests a Categories list and an Items list built from its
	// Categories and Products collections. Inside those lists, association entries carry the
	// linked category or product GarlavexId as Id and the owning rule's id as DiscountId, not the
	// association's own id. The rule itself maps Name to Title, TriggerQty to TriggerQuantity,
	// AwardProductId to AwardItemId, NotifyWithinX to WithinXValue, and the Reason reference's
	// GarlavexId to ReasonId. DiscountMode is mapped for both association types, so each nested
	// entry keeps its own mode.
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "DiscountRules"),
	DTOXmlElement("DiscountRules", null, typeof(DiscountRule), "DiscountRule"),
	DTOXmlMap(typeof(CategoryDiscountAssoc), "Rule", "GarlavexId", "DiscountId"),
	DTOXmlMap(typeof(CategoryDiscountAssoc), "Category", "GarlavexId", "Id"),
	DTOXmlMap(typeof(ProductDiscountAssoc), "Product", "GarlavexId", "Id"),
	DTOXmlMap(typeof(ProductDiscountAssoc), "Rule", "GarlavexId", "DiscountId"),
	DTOXmlMap(typeof(DiscountRule), null, "Name", "Title"),
	DTOXmlMap(typeof(DiscountRule), null, "Exclusive", "Exclusive"),
	DTOXmlMap(typeof(DiscountRule), null, "DiscountRuleType", "RuleType"),
	DTOXmlMap(typeof(DiscountRule), null, "Scope", "DiscountScope"),
	DTOXmlMap(typeof(DiscountRule), null, "PriceLevel", "PriceLevel"),
	DTOXmlMap(typeof(DiscountRule), null, "AllProducts", "AllProducts"),
	DTOXmlMap(typeof(DiscountRule), null, "ChannelFilterStr", "ChannelFilter"),
	DTOXmlMap(typeof(DiscountRule), null, "TriggerTarget", "TriggerTarget"),
	DTOXmlMap(typeof(DiscountRule), null, "TriggerType", "TriggerType"),
	DTOXmlMap(typeof(DiscountRule), null, "TriggerAmount", "TriggerAmount"),
	DTOXmlMap(typeof(DiscountRule), null, "TriggerQty", "TriggerQuantity"),
	DTOXmlMap(typeof(DiscountRule), null, "TriggerWeight", "TriggerWeight"),
	DTOXmlMap(typeof(DiscountRule), null, "TriggerPoints", "TriggerPoints"),
	DTOXmlMap(typeof(DiscountRule), null, "Status", "Status"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardTarget", "AwardTarget"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardType", "AwardType"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardProductId", "AwardItemId"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardAmount", "AwardAmount"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardPoints", "AwardPoints"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardPercent", "AwardPercent"),
	DTOXmlMap(typeof(DiscountRule), null, "AwardQty", "AwardQuantity"),
	DTOXmlMap(typeof(DiscountRule), null, "WithinXNotifyMsg", "WithinXMsg"),
	DTOXmlMap(typeof(DiscountRule), null, "NotifyWithinX", "WithinXValue"),
	DTOXmlMap(typeof(DiscountRule), null, "TimeFrame", "TimeFrameType"),
	DTOXmlMap(typeof(DiscountRule), null, "StartDate", "TimeFrameStart"),
	DTOXmlMap(typeof(DiscountRule), null, "EndDate", "TimeFrameEnd"),
	DTOXmlMap(typeof(DiscountRule), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(DiscountRule), null, "CentralSync", "CentralSync"),
	DTOXmlMap(typeof(DiscountRule), null, "Created", "Created"),
	DTOXmlMap(typeof(DiscountRule), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(DiscountRule), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(DiscountRule), "Reason", "GarlavexId", "ReasonId"),
	DTOXmlElement("DiscountRule", "Categories", typeof(EntityCollection), "Categories"),
	DTOXmlElement("Categories", "[]", typeof(CategoryDiscountAssoc), "Category"),
	DTOXmlElement("DiscountRule", "Products", typeof(EntityCollection), "Items"),
	DTOXmlElement("Items", "[]", typeof(ProductDiscountAssoc), "Item"),
	DTOXmlMap(typeof(CategoryDiscountAssoc), null, "DiscountMode", "DiscountMode"),
	DTOXmlMap(typeof(ProductDiscountAssoc), null, "DiscountMode", "DiscountMode")]
	public class DiscountRulesDTO : DTO { }
}
