namespace GARLAVEX.DTOs
{
  using System;
  using System.Collections;
  using GARLAVEX.Platform;
  using GARLAVEX.Platform.Data;
  using GARLAVEX.Entities;

  // This file shares the SalesOrders, SalesOrder, Items, Receivers and Purchasers element names
  // with CentralSalesOrdersDTO; its SalesOrder element is typeof(SalesTransaction) and its maps are
  // keyed on SalesTransaction. A transaction document therefore has the same XML shape as an order
  // document. ShippingCharge is written here as ShippingCharge, but the order DTO writes it as
  // Shipping. A reader that expects one of these names will not find the value under the other
  // name. Unlike the order DTO, this class maps no OrderType. Type is mapped to
  // SalesTransaction.OrderType on the first attribute line instead. The OrderLine,
  // DeliveryReceiver and PartySummary maps must stay in step with the order DTO so that line
  // items, receivers and purchasers keep one XML form in both document kinds. Address fields on
  // DeliveryReceiver and PartySummary are read through their Address object, yet they are written
  // as flat elements next to the name and contact fields.
  [DTOXmlMap( typeof( SalesTransaction ), null, "OrderType", "Type" )]
  [DTOXmlMap( typeof( DeliveryReceiver ), "Address", "City", "City" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "LocationId", "RemoteStoreId" )]

  [DTOXmlMap( typeof( SalesTransaction ), null, "SalesChannel", "Channel" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "OrderDate", "OrderDate" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "Total", "Total" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "Tax", "Tax" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "Deposit", "Deposit" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "Comment", "Comment" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "IsTaxable", "IsTaxable" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "ReferenceNumber", "ReferenceNumber" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "ShippingServiceGarlavexId", "ShippingServiceId" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "ShippingCharge", "ShippingCharge" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "ShipTrackingNumber", "TrackingNumber" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "ShippingNotes", "ShippingNotes" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "Updated", "RemoteSync" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "Created", "Created")]
  [DTOXmlMap( typeof( SalesTransaction ), null, "CentralSync", "CentralSync")]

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
  
  [DTOXmlMap( typeof( SalesTransaction ), null, "GlobalId", "RemoteId" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "PaymentStatus", "Status" )]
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
  [DTOXmlElement( null, null, null, "SalesOrders" )]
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
  [DTOXmlElement( "SalesOrders", null, typeof(SalesTransaction), "SalesOrder" )]
  [DTOXmlElement( "SalesOrder", "OrderLines", typeof(ArrayList), "Items" )]
  [DTOXmlElement( "Items", "[]", typeof(OrderLine), "Item" )]
  [DTOXmlElement( "SalesOrder", "Receivers", typeof(ArrayList), "Receivers" )]
  [DTOXmlElement( "Receivers", "[]", typeof(DeliveryReceiver), "Receiver" )]
  [DTOXmlElement( "SalesOrder", "Purchasers", typeof(ArrayList), "Purchasers" )]
  [DTOXmlElement( "Purchasers", "[]", typeof(PartySummary), "Purchaser" )]
  [DTOXmlMap( typeof( SalesTransaction ), null, "GarlavexId", "Id" )]
  
  public class CentralSalesTransactionsDTO : DTO
  {
  }
}
