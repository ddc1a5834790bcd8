/*
 * Maps each ProductClass to a ProductClass element under a ProductClasses root, with its ids,
 * name, description, lookup code and three dimension fields.
 */
#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// NumDimensions is sent as DimensionCount, the same element CentralProductVariantDTO uses, and
    /// a variant's Value1 to Value3 line up with Dimension1 to Dimension3 here. Updated is carried
    /// in RemoteSync.
    /// </summary>
    [DTOXmlElement("ProductClasses", null, typeof(ProductClass), "ProductClass")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(ProductClass), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(ProductClass), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(ProductClass), null, "Name", "Name")]
    [DTOXmlMap(typeof(ProductClass), null, "Description", "Description")]
    [DTOXmlMap(typeof(ProductClass), null, "LookupCode", "LookupCode")]
    [DTOXmlMap(typeof(ProductClass), null, "NumDimensions", "DimensionCount")]
    [DTOXmlMap(typeof(ProductClass), null, "Dimension1", "Dimension1")]
    [DTOXmlMap(typeof(ProductClass), null, "Dimension2", "Dimension2")]
    [DTOXmlMap(typeof(ProductClass), null, "Dimension3", "Dimension3")]
    [DTOXmlMap(typeof(ProductClass), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(ProductClass), null, "CentralSync", "CentralSync")]
    [DTOXmlElement(null, null, null, "ProductClasses")]

    public class CentralProductClassDTO: DTO
    {

    }
}
