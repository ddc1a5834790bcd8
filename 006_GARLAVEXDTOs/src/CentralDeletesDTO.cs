#region Using

using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Root Deletes holds one Delete element per DeletedEntity. GlobalId maps to RemoteId and GarlavexId
    /// to CentralId, so each delete names the record by both identifiers.
    /// </summary>
    [DTOXmlElement(null, null, null, "Deletes")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(DeletedEntity), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(DeletedEntity), null, "GarlavexId", "CentralId")]
    [DTOXmlElement("Deletes", null, typeof(DeletedEntity), "Delete")]

    public class CentralDeletesDTO: DTO
    {

    }
}
