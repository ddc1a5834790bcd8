/*
 * Maps Tax definitions to a TaxDefinitions root that holds one Tax element per entity, entirely
 * through class-level attributes.
 */
namespace GARLAVEX.DTOs
{
  using GARLAVEX.Entities;
  using GARLAVEX.Platform;
  using GARLAVEX.Platform.Data;

  /// <summary>
  /// Each Tax carries its rate, its MinTaxable and MaxTaxable bounds, a FixedAmount, and the
  /// IncludePreviousTax and ApplyOverMinimum flags. GarlavexId is written as Id, GlobalId as
  /// RemoteId and Updated as RemoteSync.
  /// </summary>
  [DTOXmlMap( typeof( Tax ), null, "TaxRate", "TaxRate" )]
  [DTOXmlMap( typeof( Tax ), null, "IncludePreviousTax", "IncludePreviousTax" )]
  [DTOXmlMap( typeof( Tax ), null, "ApplyOverMinimum", "ApplyOverMinimum" )]
  [DTOXmlMap( typeof( Tax ), null, "Updated", "RemoteSync" )]
  [DTOXmlNamespace]
  [DTOXmlElement( "TaxDefinitions", null, typeof(Tax), "Tax" )]
  [DTOXmlMap( typeof( Tax ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( Tax ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( Tax ), null, "Name", "Name" )]
  [DTOXmlMap( typeof( Tax ), null, "Code", "Code" )]
  [DTOXmlMap( typeof( Tax ), null, "MinTaxable", "MinTaxable" )]
  [DTOXmlMap( typeof( Tax ), null, "MaxTaxable", "MaxTaxable" )]
  [DTOXmlMap( typeof( Tax ), null, "TaxRate", "TaxRate" )]
  [DTOXmlElement( null, null, null, "TaxDefinitions" )]
  [DTOXmlMap( typeof( Tax ), null, "FixedAmount", "FixedAmount" )]
  
  public class CentralTaxDTO : DTO
  {
  }
}
