using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Root element is ProductDiscountAssociations with one ProductDiscountAssociation per
	/// ProductDiscountAssoc. ProductId and RuleId are mapped straight across, and GarlavexId
	/// becomes Id.
	/// </summary>
	[DTOXmlElement(null, null, null, "ProductDiscountAssociations"),
	DTOXmlElement("ProductDiscountAssociations", null, typeof(ProductDiscountAssoc), "ProductDiscountAssociation"),
	DTOXmlMap(typeof(ProductDiscountAssoc), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(ProductDiscountAssoc), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(ProductDiscountAssoc), null, "ProductId", "ProductId"),
	DTOXmlMap(typeof(ProductDiscountAssoc), null, "RuleId", "RuleId"),
	DTOXmlNamespace]
	public class CentralProductDiscountAssoc : DTO{}
}
