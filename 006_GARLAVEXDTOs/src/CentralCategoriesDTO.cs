using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Categories root with one Category per entity. Code is sent as CategoryCode and
	/// ParentGarlavexId as ParentId, so a parent link uses the local id, not GlobalId.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "Categories"),
	DTOXmlElement("Categories", null, typeof(Category), "Category"),
	DTOXmlMap(typeof(Category), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(Category), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(Category), null, "Name", "Name"),
	DTOXmlMap(typeof(Category), null, "Code", "CategoryCode"),
	DTOXmlMap(typeof(Category), null, "ParentGarlavexId", "ParentId"),
	DTOXmlMap(typeof(Category), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(Category), null, "CentralSync", "CentralSync")]
	public class CentralCategoriesDTO : DTO{}
}
