/*
 * Lists files as File elements under a Files root, one per FileManifest, with name, size, and
 * created and updated times.
 */
#region Using

using GARLAVEX.Platform;
using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Updated keeps its own name here rather than going to RemoteSync, and no id mappings are
    /// declared.
    /// </summary>
    [DTOXmlElement("Files", null, typeof(FileManifest), "File")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(FileManifest), null, "Name", "Name")]
    [DTOXmlMap(typeof(FileManifest), null, "Size", "Size")]
    [DTOXmlMap(typeof(FileManifest), null, "Updated", "Updated")]
    [DTOXmlMap(typeof(FileManifest), null, "Created", "Created")]
    [DTOXmlElement(null, null, null, "Files")]

    public class CentralManifestDTO: DTO
    {

    }
}
