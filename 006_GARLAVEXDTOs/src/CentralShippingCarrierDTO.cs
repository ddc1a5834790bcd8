namespace GARLAVEX.DTOs
{
  using GARLAVEX.Entities;
  using GARLAVEX.Platform;
  using GARLAVEX.Platform.Data;

  // The nesting runs from ShippingCarriers to Carrier, then ShippingServices/Service, then
  // RateSchedules/RateSchedule, then Rates/Rate. Each "[]" entry declares the repeated child of
  // the collection element above it. On ShippingService the Id property goes out as RemoteId and
  // GarlavexId as Id. Carriers and rate schedules do the same through GlobalId, so Id in the XML
  // always holds the GarlavexId value. ZoneId is taken from the GarlavexId of the schedule's
  // ShipZone object. NumRates travels beside the Rates collection, so the two must agree for a
  // reader that relies on the count.
  [DTOXmlMap( typeof( ShippingCarrier ), null, "URL", "MainURL" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "TrackingURL", "TrackingURL" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "ShippingURL", "ShippingURL" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "Updated", "RemoteSync" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "CentralSync", "CentralSync" )]
  [DTOXmlMap( typeof( ShippingService ), null, "Id", "RemoteId" )]
  [DTOXmlMap( typeof( ShippingService ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( ShippingService ), null, "Name", "Name" )]
  [DTOXmlMap( typeof( ShippingService ), null, "ChargeByWeight", "ChargeByWeight" )]
  [DTOXmlMap( typeof( ShippingService ), null, "Interpolate", "Interpolate" )]
  [DTOXmlMap( typeof( ShippingService ), null, "Updated", "RemoteSync" )]
  [DTOXmlMap( typeof( ShippingService ), null, "CentralSync", "CentralSync" )]
  [DTOXmlMap( typeof( ShippingRateSchedule ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( ShippingRateSchedule ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( ShippingRateSchedule ), "ShipZone", "GarlavexId", "ZoneId" )]
  [DTOXmlMap( typeof( ShippingRateSchedule ), null, "NumRates", "NumRates" )]
  [DTOXmlMap( typeof( ShippingRateEntry ), null, "UpToValue", "UpToValue" )]
  [DTOXmlMap( typeof( ShippingRateEntry ), null, "Shipping", "Shipping" )]
  [DTOXmlMap( typeof( ShippingRateEntry ), null, "Handling", "Handling" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( ShippingCarrier ), null, "Name", "Name" )]
  [DTOXmlNamespace]
  [DTOXmlElement( "ShippingCarriers", null, typeof(ShippingCarrier), "Carrier" )]
  [DTOXmlElement( "Carrier", "Services", typeof(EntityCollection), "ShippingServices" )]
  [DTOXmlElement( "ShippingServices", "[]", typeof(ShippingService), "Service" )]
  [DTOXmlElement( "Service", "RateSchedules", typeof(EntityCollection), "RateSchedules" )]
  [DTOXmlElement( "RateSchedules", "[]", typeof(ShippingRateSchedule), "RateSchedule" )]
  [DTOXmlElement( "RateSchedule", "RatesArray", typeof(System.Collections.ArrayList), "Rates" )]
  [DTOXmlElement( "Rates", "[]", typeof(ShippingRateEntry), "Rate" )]
  [DTOXmlElement( null, null, null, "ShippingCarriers" )]
  public class CentralShippingCarrierDTO : DTO
  {
  }
}
