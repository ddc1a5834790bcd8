/*
 * Maps Site entities to a Sites root with one Site element each, using only class-level
 * attributes.
 */
namespace GARLAVEX.DTOs
{
  using GARLAVEX.Entities;
  using GARLAVEX.Platform.Entities;
  using GARLAVEX.Platform;
  using GARLAVEX.Platform.Data;

  /// <summary>
  /// Address fields are read through the Site's Address object but written flat beside the other
  /// fields. Address1 goes out as Address, and no Address2 or Country element is mapped.
  /// AppServerURL is written as CustomerQueryURL and Updated as RemoteSync.
  /// </summary>
  [DTOXmlMap( typeof( Site ), "Address", "State", "State" )]
  [DTOXmlMap( typeof( Site ), "Address", "Address1", "Address" )]
  [DTOXmlMap( typeof( Site ), null, "Created", "Created" )]
  [DTOXmlMap( typeof( Site ), null, "Updated", "RemoteSync" )]
  [DTOXmlMap( typeof( Site ), null, "CentralSync", "CentralSync" )]
  [DTOXmlNamespace]
  [DTOXmlMap( typeof( Site ), "Address", "City", "City" )]
  [DTOXmlElement( null, null, null, "Sites" )]
  [DTOXmlMap( typeof( Site ), "Address", "Zip", "Zip" )]
  [DTOXmlElement( "Sites", null, typeof(Site), "Site" )]
  [DTOXmlMap( typeof( Site ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( Site ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( Site ), null, "SubscriberId", "SubscriberId" )]
  [DTOXmlMap( typeof( Site ), null, "Name", "Name" )]
  [DTOXmlMap( typeof( Site ), null, "AppServerName", "AppServer" )]
  [DTOXmlMap( typeof( Site ), null, "AppServerURL", "CustomerQueryURL" )]
  
  public class CentralSiteDTO : DTO
  {
  }
}
