/*
 * Builds a GroupMembership root holding one Group element for a SubscriberGroup, whose Memberships
 * collection becomes a Memberships element with one Membership per GroupMembership.
 */
#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// The group gives Id, RemoteId and NumMembers. Each membership gives its own ids as RosterId
    /// and RosterRemoteId next to the Member's Id and RemoteId, and keeps Created and Updated under
    /// their own names rather than moving Updated into RemoteSync.
    /// </summary>
    [DTOXmlElement("Group", "Memberships", typeof(EntityCollection), "Memberships")]
    [DTOXmlElement("Memberships", "[]", typeof(GroupMembership), "Membership")]
    [DTOXmlElement("GroupMembership", null, typeof(SubscriberGroup), "Group")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "NumMembers", "NumMembers")]
    [DTOXmlMap(typeof(GroupMembership), null, "GarlavexId", "RosterId")]
    [DTOXmlMap(typeof(GroupMembership), null, "GlobalId", "RosterRemoteId")]
    [DTOXmlMap(typeof(GroupMembership), null, "Updated", "Updated")]
    [DTOXmlMap(typeof(GroupMembership), null, "Created", "Created")]
    [DTOXmlMap(typeof(GroupMembership), "Member", "GarlavexId", "Id")]
    [DTOXmlMap(typeof(GroupMembership), "Member", "GlobalId", "RemoteId")]
    [DTOXmlNamespace]
    [DTOXmlElement(null, null, null, "GroupMembership")]

    public class CentralGroupMembershipsDTO: DTO
    {

    }
}
