/*
 * Serializes loyalty programs under a LoyaltyMembership root as Loyalty elements. Each one nests a
 * Memberships list with one Membership per LoyaltyMembership in the program's Memberships
 * collection.
 */
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// As in the club roster, RosterId and RosterRemoteId hold the membership row's own ids, while
	/// Id and RemoteId come from the Member reference.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "LoyaltyMembership"),
	DTOXmlElement("LoyaltyMembership", null, typeof(LoyaltyProgram), "Loyalty"),
	DTOXmlElement("Loyalty", "Memberships", typeof(EntityCollection), "Memberships"),
	DTOXmlElement("Memberships", "[]", typeof(LoyaltyMembership), "Membership"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(LoyaltyProgram), null, "NumMembers", "NumMembers"),
	DTOXmlMap(typeof(LoyaltyMembership), null, "GarlavexId", "RosterId"),
	DTOXmlMap(typeof(LoyaltyMembership), null, "GlobalId", "RosterRemoteId"),
	DTOXmlMap(typeof(LoyaltyMembership), "Member", "GarlavexId", "Id"),
	DTOXmlMap(typeof(LoyaltyMembership), "Member", "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(LoyaltyMembership), null, "Updated", "Updated"),
	DTOXmlMap(typeof(LoyaltyMembership), null, "Created", "Created")]
	public class LoyaltyMembershipDTO : DTO { }
}
