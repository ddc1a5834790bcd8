/*
 * Describes, purely through class-level attributes, how sales orders are written to and read from
 * XML. A SalesOrders root holds SalesOrder elements, and each order nests Items, Receivers and
 * Purchasers collections whose repeated children are Item, Receiver and Purchaser. Each DTOXmlMap
 * pairs an entity property with an element name for one entity type, so one element name such as
 * Comment or Tax carries different properties on SalesOrder and OrderLine. A second argument such
 * as Address reads the property through that nested object, yet the value is written as a flat
 * element. The class body is empty, so everything rests on these attributes.
 */
namespace GARLAVEX.DTOs
{
  using System;
  using System.Collections;
  using GARLAVEX.Platform;
  using GARLAVEX.Platform.Data;
  using GARLAVEX.Entities;

  // Several element names differ from the property they carry: PaymentStatus goes out as Status,
  // LocationId as RemoteStoreId, SalesChannel as Channel and Updated as RemoteSync. ShippingCharge
  // is written as Shipping, while CentralSalesTransactionsDTO writes it as ShippingCharge. For
  // orders, lines and purchasers, GarlavexId becomes Id and the global identifier becomes
  // RemoteId; on OrderLine that identifier is ProductGlobalId, and DeliveryReceiver maps only
  // RemoteId. OrderLine renames Description to Name and PriceSource to PriceLevel. The OrderLine,
  // DeliveryReceiver and PartySummary maps must stay in step with the transaction DTO so both
  // documents share one XML form.
  [DTOXmlMap( typeof( SalesOrder ), null, "Comment", "Comment" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "PaymentStatus", "Status" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "LocationId", "RemoteStoreId" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "SalesChannel", "Channel" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "OrderDate", "OrderDate" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "Total", "Total" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "Tax", "Tax" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "Deposit", "Deposit" )]
  [DTOXmlElement( null, null, null, "SalesOrders" )]

  [DTOXmlMap( typeof( SalesOrder ), null, "IsTaxable", "IsTaxable" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "ReferenceNumber", "ReferenceNumber" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "ShippingServiceGarlavexId", "ShippingServiceId" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "ShippingCharge", "Shipping" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "ShipTrackingNumber", "TrackingNumber" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "ShippingNotes", "ShippingNotes" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "Updated", "RemoteSync" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "Created", "Created")]
  [DTOXmlMap( typeof( SalesOrder ), null, "CentralSync", "CentralSync")]

  [DTOXmlMap( typeof( OrderLine ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( OrderLine ), null, "ProductGlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( OrderLine ), null, "SerialNumber", "SerialNumber" )]
  [DTOXmlMap( typeof( OrderLine ), null, "License", "License" )]
  [DTOXmlMap( typeof( OrderLine ), null, "Description", "Name" )]
  [DTOXmlMap( typeof( OrderLine ), null, "Comment", "Comment" )]
  [DTOXmlMap( typeof( OrderLine ), null, "Price", "Price" )]
  [DTOXmlMap( typeof( OrderLine ), null, "Quantity", "Quantity" )]
  [DTOXmlMap( typeof( OrderLine ), null, "PriceSource", "PriceLevel" )]
  [DTOXmlMap( typeof( OrderLine ), null, "FullPrice", "FullPrice" )]
  [DTOXmlMap( typeof( OrderLine ), null, "Tax", "Tax" )]
 
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "FirstName", "FName" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "LastName", "LName" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "CompanyName", "Company" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "Instructions", "Instructions" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "EMail", "EMail" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "Phone", "Phone" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), null, "Fax", "Fax" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "Address1", "Address1" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "Address2", "Address2" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "City", "City" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "State", "State" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "Zip", "Zip" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "Country", "Country" )]

  [DTOXmlMap( typeof( PartySummary ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( PartySummary ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( PartySummary ), null, "FirstName", "FName" )]
  [DTOXmlMap( typeof( PartySummary ), null, "LastName", "LName" )]
  [DTOXmlMap( typeof( PartySummary ), null, "CompanyName", "Company" )]
  [DTOXmlMap( typeof( PartySummary ), null, "EMail", "EMail" )]
  [DTOXmlMap( typeof( PartySummary ), null, "Phone", "Phone" )]
  [DTOXmlMap( typeof( PartySummary ), null, "Cell", "Cell" )]
  [DTOXmlMap( typeof( PartySummary ), null, "Fax", "Fax" )]
  [DTOXmlMap( typeof( PartySummary ), "Address", "Address1", "Address1" )]
  [DTOXmlMap( typeof( PartySummary ), "Address", "Address2", "Address2" )]
  [DTOXmlMap( typeof( PartySummary ), "Address", "City", "City" )]
  [DTOXmlMap( typeof( PartySummary ), "Address", "State", "State" )]
  [DTOXmlMap( typeof( PartySummary ), "Address", "Zip", "Zip" )]
  [DTOXmlMap( typeof( PartySummary ), "Address", "Country", "Country" )]

  [DTOXmlNamespace]
  [DTOXmlElement( "SalesOrders", null, typeof(SalesOrder), "SalesOrder" )]
  [DTOXmlElement( "SalesOrder", "OrderLines", typeof(ArrayList), "Items" )]
  [DTOXmlElement( "Items", "[]", typeof(OrderLine), "Item" )]
  [DTOXmlElement( "SalesOrder", "Receivers", typeof(ArrayList), "Receivers" )]
  [DTOXmlElement( "Receivers", "[]", typeof(DeliveryReceiver), "Receiver" )]
  [DTOXmlElement( "SalesOrder", "Purchasers", typeof(ArrayList), "Purchasers" )]
  [DTOXmlElement( "Purchasers", "[]", typeof(PartySummary), "Purchaser" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "GarlavexId", "Id" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( SalesOrder ), null, "OrderType", "Type" )]
  
  public class CentralSalesOrdersDTO : DTO
  {
  }
}
