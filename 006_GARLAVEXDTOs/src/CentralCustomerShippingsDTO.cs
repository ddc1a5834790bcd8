#region Using

using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

#endregion

namespace GARLAVEX.DTOs
{
    /// <summary>
    /// Root element is ShippingLocations, and each Location maps to a Location child. The nested
    /// Party mapping writes the owning customer's GarlavexId as CustomerId, so a location with no Party
    /// gives no customer link. Updated is carried in RemoteSync, while CentralSync keeps its own
    /// name.
    /// </summary>
    [DTOXmlElement(null, null, null, "ShippingLocations")]
    [DTOXmlNamespace]
    [DTOXmlMap(typeof(Location), null, "GarlavexId", "Id")]
    [DTOXmlMap(typeof(Location), null, "GlobalId", "RemoteId")]
    [DTOXmlMap(typeof(Location), null, "Name", "Name")]
    [DTOXmlMap(typeof(Location), null, "CompanyName", "Company")]
    [DTOXmlMap(typeof(Location), null, "IsPrimary", "IsPrimary")]
    [DTOXmlMap(typeof(Location), null, "Phone", "Phone")]
    [DTOXmlMap(typeof(Location), null, "Fax", "Fax")]
    [DTOXmlMap(typeof(Location), null, "EMail", "EMail")]
    [DTOXmlMap(typeof(Location), null, "Address1", "Address1")]
    [DTOXmlMap(typeof(Location), null, "Address2", "Address2")]
    [DTOXmlMap(typeof(Location), null, "City", "City")]
    [DTOXmlMap(typeof(Location), null, "State", "State")]
    [DTOXmlMap(typeof(Location), null, "Zip", "Zip")]
    [DTOXmlMap(typeof(Location), null, "Country", "Country")]
    [DTOXmlMap(typeof(Location), null, "Updated", "RemoteSync")]
    [DTOXmlMap(typeof(Location), null, "Created", "Created")]
    [DTOXmlMap(typeof(Location), null, "CentralSync", "CentralSync")]
    [DTOXmlMap(typeof(Location), "Party", "GarlavexId", "CustomerId")]
    [DTOXmlElement("ShippingLocations", null, typeof(Location), "Location")]
    
    public class CentralCustomerShippingsDTO: DTO
    {

    }
}
