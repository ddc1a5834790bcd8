/*
 * Sends deleted customers as Customer elements under a Customers root.
 */
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Each DeletedEntity carries only its GarlavexId as Id and its GlobalId as RemoteId.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement("Customers", null, typeof(DeletedEntity), "Customer"),
	DTOXmlMap(typeof(DeletedEntity), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(DeletedEntity), null, "GlobalId", "RemoteId"),
	DTOXmlElement(null, null, null, "Customers")
	]
	public class CentralCustomerDeletesDTO : DTO { }
}
