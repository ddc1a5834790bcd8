/*
 * Maps each Event to an Event element under an Events root, with its ids, title, folder,
 * description, start and end times, and sync stamps.
 */
#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Name goes out as Title, and Updated is carried in RemoteSync while CentralSync keeps its own
    /// name, so the two sync stamps arrive under different elements.
    /// </summary>
    [DTOXmlElement("Events", null, typeof(Event), "Event")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(Event), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Event), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(Event), null, "Name", "Title")]
    [DTOXmlMap(typeof(Event), null, "Folder", "Folder")]
    [DTOXmlMap(typeof(Event), null, "Description", "Description")]
    [DTOXmlMap(typeof(Event), null, "StartTime", "StartTime")]
    [DTOXmlMap(typeof(Event), null, "EndTime", "EndTime")]
    [DTOXmlMap(typeof(Event), null, "Created", "Created")]
    [DTOXmlMap(typeof(Event), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Event), null, "CentralSync", "CentralSync")]
    [DTOXmlElement(null, null, null, "Events")]

    public class CentralEventsDTO: DTO
    {

    }
}
