/*
 * Builds an EventMembership root holding one Event element, whose RSVPs collection becomes a
 * Memberships element with one Membership per EventRSVP. Each membership names both the roster
 * record and the member.
 */
#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// The roster record's GarlavexId and GlobalId go out as RosterId and RosterRemoteId, which
    /// keeps them apart from the Member's Id and RemoteId written into the same element; RsvpState
    /// is renamed RSVPState.
    /// </summary>
    [DTOXmlElement("Event", "RSVPs", typeof(EntityCollection), "Memberships")]
    [DTOXmlElement("Memberships", "[]", typeof(EventRSVP), "Membership")]
    [DTOXmlMap(typeof(Event), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Event), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(Event), null, "NumMembers", "NumMembers")]
    [DTOXmlMap(typeof(EventRSVP), null, "GarlavexId", "RosterId")]
    [DTOXmlMap(typeof(EventRSVP), null, "GlobalId", "RosterRemoteId")]
    [DTOXmlMap(typeof(EventRSVP), null, "Comment", "Comment")]
    [DTOXmlMap(typeof(EventRSVP), null, "Updated", "Updated")]
    [DTOXmlMap(typeof(EventRSVP), null, "Created", "Created")]
    [DTOXmlMap(typeof(EventRSVP), "Member", "GarlavexId", "Id")]
    [DTOXmlMap(typeof(EventRSVP), "Member", "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(EventRSVP), null, "RsvpState", "RSVPState")]
    [DTOXmlNamespace]
    [DTOXmlElement("EventMembership", null, typeof(Event), "Event")]
    [DTOXmlElement(null, null, null, "EventMembership")]

    public class CentralEventRSVPsDTO: DTO
    {

    }
}
