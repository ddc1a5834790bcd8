using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Root element is CategoryDiscountAssociations with one CategoryDiscountAssociation child per
	/// CategoryDiscountAssoc. GlobalId travels as RemoteId and the local GarlavexId as Id.
	/// </summary>
	[DTOXmlElement(null, null, null, "CategoryDiscountAssociations"),
	DTOXmlElement("CategoryDiscountAssociations", null, typeof(CategoryDiscountAssoc), "CategoryDiscountAssociation"),
	DTOXmlMap(typeof(CategoryDiscountAssoc), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(CategoryDiscountAssoc), null, "GarlavexId", "Id"),
	DTOXmlNamespace,
	DTOXmlMap(typeof(CategoryDiscountAssoc), null, "RuleId", "RuleId"),
	DTOXmlMap(typeof(CategoryDiscountAssoc), null, "CategoryId", "CategoryId")]
	public class CentralCategoryDiscountAssoc : DTO{}
}
