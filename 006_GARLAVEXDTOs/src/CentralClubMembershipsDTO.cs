using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// One Club element per Club, nesting its Memberships collection. RosterId and RosterRemoteId
	/// hold the membership row's ids, Id and RemoteId come from the Member reference, and
	/// ShippingId comes from the ShipToLocation reference's GarlavexId.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "ClubMembership"),
	DTOXmlElement("ClubMembership", null, typeof(Club), "Club"),
	DTOXmlElement("Club", "Memberships", typeof(EntityCollection), "Memberships"),
	DTOXmlElement("Memberships", "[]", typeof(ClubMembership), "Membership"),
	DTOXmlMap(typeof(Club), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(Club), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(Club), null, "NumMembers", "NumMembers"),
	DTOXmlMap(typeof(ClubMembership), null, "GarlavexId", "RosterId"),
	DTOXmlMap(typeof(ClubMembership), null, "GlobalId", "RosterRemoteId"),
	DTOXmlMap(typeof(ClubMembership), "Member", "GarlavexId", "Id"),
	DTOXmlMap(typeof(ClubMembership), "Member", "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(ClubMembership), "ShipToLocation", "GarlavexId", "ShippingId"),
	DTOXmlMap(typeof(ClubMembership), null, "Pickup", "Pickup"),
	DTOXmlMap(typeof(ClubMembership), null, "Comment", "Comment"),
	DTOXmlMap(typeof(ClubMembership), null, "Updated", "Updated"),
	DTOXmlMap(typeof(ClubMembership), null, "Created", "Created")]
	public class CentralClubMembershipsDTO : DTO{}
}
