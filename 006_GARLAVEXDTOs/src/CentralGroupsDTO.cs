/*
 * Maps each SubscriberGroup to a Group element under a Groups root, with its ids, name,
 * description and timestamps.
 */
#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// GarlavexId is sent as Id and GlobalId as RemoteId. Updated is carried in RemoteSync, with
    /// CentralSync under its own name.
    /// </summary>
    [DTOXmlElement("Groups", null, typeof(SubscriberGroup), "Group")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(SubscriberGroup), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "Name", "Name")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "Description", "Description")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "Created", "Created")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(SubscriberGroup), null, "CentralSync", "CentralSync")]
    [DTOXmlElement(null, null, null, "Groups")]
    
    public class CentralGroupsDTO: DTO
    {

    }
}
