/*
 * Maps TaxGroup entities to a TaxGroups root with one TaxGroup element each, through class-level
 * attributes only.
 */
namespace GARLAVEX.DTOs
{
  using GARLAVEX.Entities;
  using GARLAVEX.Platform;
  using GARLAVEX.Platform.Data;

  /// <summary>
  /// As in the other central DTOs, GarlavexId becomes Id and GlobalId becomes RemoteId, and Updated
  /// goes out as RemoteSync beside CentralSync. The remaining properties, including State, Zip1,
  /// Zip2, TaxCustomerMatch, TaxOnMargin and RateRollup, keep their own names as element names.
  /// </summary>
  [DTOXmlMap( typeof( TaxGroup ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "RateRollup", "RateRollup" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "Updated", "RemoteSync" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "CentralSync", "CentralSync" )]
  [DTOXmlNamespace]
  [DTOXmlElement( "TaxGroups", null, typeof(TaxGroup), "TaxGroup" )]
  [DTOXmlElement( null, null, null, "TaxGroups" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "Name", "Name" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "Code", "Code" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "TaxCustomerMatch", "TaxCustomerMatch" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "State", "State" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "Zip1", "Zip1" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "Zip2", "Zip2" )]
  [DTOXmlMap( typeof( TaxGroup ), null, "TaxOnMargin", "TaxOnMargin" )]
  
  public class CentralTaxGroupDTO : DTO
  {
  }
}
