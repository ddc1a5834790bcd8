#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

#endregion

namespace GARLAVEX.DTOs
{
    // Root Products holds one Product element per product. The Aliases collection becomes an
    // Aliases element with one Alias per BusinessString. Category and TaxGroup are flattened to
    // their GarlavexId as CategoryId and TaxGroupId. The Price sub-object is flattened into PriceLevel1
    // to PriceLevel3, PriceBase and PriceMSRP. NotDiscountable is sent as NoDiscount and WebItem
    // as WebEnabled.
    [DTOXmlElement("Product", "Aliases", typeof(ObjectCollection), "Aliases")]
    [DTOXmlElement("Aliases", "[]", typeof(BusinessString), "Alias")]
    [DTOXmlElement("Products", null, typeof(Product), "Product")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(Product), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Product), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(Product), null, "Name", "Name")]
    [DTOXmlMap(typeof(Product), null, "LookupCode", "LookupCode")]
    [DTOXmlMap(typeof(Product), "Category", "GarlavexId", "CategoryId")]
    [DTOXmlMap(typeof(Product), "TaxGroup", "GarlavexId", "TaxGroupId")]
    [DTOXmlMap(typeof(Product), null, "NotDiscountable", "NoDiscount")]
    [DTOXmlMap(typeof(Product), null, "Description", "Description")]
    [DTOXmlMap(typeof(Product), null, "Description2", "Description2")]
    [DTOXmlMap(typeof(Product), null, "Description3", "Description3")]
    [DTOXmlMap(typeof(Product), null, "Description4", "Description4")]
    [DTOXmlMap(typeof(Product), null, "Weight", "Weight")]
    [DTOXmlMap(typeof(Product), null, "Status", "Status")]
    [DTOXmlMap(typeof(Product), "Price", "Level1", "PriceLevel1")]
    [DTOXmlMap(typeof(Product), "Price", "Level2", "PriceLevel2")]
    [DTOXmlMap(typeof(Product), "Price", "Level3", "PriceLevel3")]
    [DTOXmlMap(typeof(Product), "Price", "Base", "PriceBase")]
    [DTOXmlMap(typeof(Product), "Price", "MSRP", "PriceMSRP")]
    [DTOXmlMap(typeof(Product), null, "Quantity", "Quantity")]
    [DTOXmlMap(typeof(Product), null, "WebItem", "WebEnabled")]
    [DTOXmlMap(typeof(Product), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Product), null, "CentralSync", "CentralSync")]
    [DTOXmlElement(null, null, null, "Products")]

    public class CentralProductsDTO: DTO
    {

    }
}
