/*
 * Maps each DeletedEntity to a Delete element under a Deletes root, carrying its GarlavexId as
 * CentralId.
 */
#region Using

using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// RemoteId here comes from Id, not from GlobalId as it does in CentralDeletesDTO.
    /// </summary>
    [DTOXmlElement("Deletes", null, typeof(DeletedEntity), "Delete")]
    [DTOXmlMap(typeof(DeletedEntity), null, "GarlavexId", "CentralId")]
    [DTOXmlMap(typeof(DeletedEntity), null, "Id", "RemoteId")]
    [DTOXmlNamespace]
    [DTOXmlElement(null, null, null, "Deletes")]
    public class CentralDeletesInternalDTO : DTO
    {

    }
}
