/*
 * Lists clubs under a Clubs root, one Club element each, with GarlavexId sent as Id and GlobalId
 * as RemoteId.
 */
using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Updated travels as RemoteSync, while CentralSync and Created keep their names.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "Clubs"),
	DTOXmlElement("Clubs", null, typeof(Club), "Club"),
	DTOXmlMap(typeof(Club), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(Club), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(Club), null, "Name", "Name"),
	DTOXmlMap(typeof(Club), null, "Description", "Description"),
	DTOXmlMap(typeof(Club), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(Club), null, "CentralSync", "CentralSync"),
	DTOXmlMap(typeof(Club), null, "Created", "Created")]
	public class CentralClubsDTO : DTO{}
}
