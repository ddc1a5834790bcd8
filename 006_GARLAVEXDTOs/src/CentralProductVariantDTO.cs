#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Root ProductVariants holds one ProductVariant per variant. The parent product and class are
    /// linked by their GarlavexIds, ProductId and ProductClassId. Value1 to Value3 line up with the
    /// class's Dimension1 to Dimension3, and NumDimensions is sent as DimensionCount.
    /// </summary>
    [DTOXmlElement("ProductVariants", null, typeof(ProductVariant), "ProductVariant")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(ProductVariant), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(ProductVariant), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(ProductVariant), null, "ProductGarlavexId", "ProductId")]
    [DTOXmlMap(typeof(ProductVariant), null, "ProductClassGarlavexId", "ProductClassId")]
    [DTOXmlMap(typeof(ProductVariant), null, "NumDimensions", "DimensionCount")]
    [DTOXmlMap(typeof(ProductVariant), null, "Value1", "Value1")]
    [DTOXmlMap(typeof(ProductVariant), null, "Value2", "Value2")]
    [DTOXmlMap(typeof(ProductVariant), null, "Value3", "Value3")]
    [DTOXmlMap(typeof(ProductVariant), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(ProductVariant), null, "CentralSync", "CentralSync")]
    [DTOXmlElement(null, null, null, "ProductVariants")]

    public class CentralProductVariantDTO: DTO
    {

    }
}
