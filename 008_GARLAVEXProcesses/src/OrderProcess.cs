using System;

using GARLAVEX.Entities;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Processes
{
	/// <summary>
	/// Provides processing for BeldaVex Central transactions received at Stores
	/// </summary>
	public class OrderProcess
	{
		#region Object Construction
		public OrderProcess()
		{
		}
		#endregion

		#region Operations
        /// <summary>
        /// Creates a Purchaser (i.e. Customer) for an incoming Order. Information from Central may
        /// or may not have matching global unique ids, depending on whether the order is fully
        /// encapsulated, or if it was derived from an existing store order (i.e. Void order creation).
        /// </summary>
        /// <param name="order">SalesOrder to have the purchaser added</param>
        public void CreateOrderPurchaser(SalesOrder order)
        {
            // A null order is logged and ignored rather than thrown.
            if (order == null)
            {
                string message = String.Format("Order parameter is NULL!");
                Logger.LogError(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderPurchaser()", "{NullOrder}", this, message);
                return;
            }
            
            // resolve the customer to this order
            PartySummary purchaser = order.Purchaser;
            if (purchaser != null)
            {
                // Find any existing LocalCustomer by matching global ids
                Customer existing = BusinessRegistry.Factory.CreateCustomer();
                
                // Matching garlavex ids take precedence over matching global ids, because they are more unique
                if (existing.LoadByGarlavexId(purchaser.GarlavexId)) {
                    // Matched by garlavex id, so both local ids are taken from the existing
                    // customer.
                    purchaser.Id = existing.Id;
                    purchaser.GlobalId = existing.GlobalId;
                    return;
                }
                else if (existing.LoadByGlobalId(purchaser.GlobalId))
                {
                    // Matched by global id, so only the local Id needs copying.
                    purchaser.Id = existing.Id;
                    return;
                }
                
                // Assume an existing party is a new record and not just being updated
                Customer newLocalCust = purchaser.CreatePartyCustomer();
                // Reached only when neither id matched a local customer. Saving first gives the
                // purchaser the Id that CreateOrderReceiver later requires.
                newLocalCust.Save();

                purchaser.Id = newLocalCust.Id;
                purchaser.GlobalId = newLocalCust.GlobalId;
            }
            else
            {
                string message = String.Format("No purchaser information for Order Id={0}, GarlavexId={1}!", BusinessId.DisplayId(order.Id), BusinessId.DisplayId(order.GarlavexId));
				Logger.LogError(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderPurchaser()", "{NoPurchaser}", this, message);
            }
        }

        /// <summary>
        /// Given an order with receiver (i.e. ship to) information, this method creates a location from the 
        /// local store to contain the delivery location for the order.
        /// </summary>
        /// <param name="order"></param>
        public void CreateOrderReceiver(SalesOrder order)
        {
            if (order == null)
            {
                string message = String.Format("Order parameter is NULL!");
                Logger.LogError(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{NullOrder}", this, message);
                return;
            }

            PartySummary purchaser = order.Purchaser;
            if (purchaser == null)
            {
                string message = String.Format("No Order Purchaser for Order Id={0}, GarlavexId={1}!", BusinessId.DisplayId(order.Id), BusinessId.DisplayId(order.GarlavexId));
				Logger.LogError(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{NoPurchaser}", this, message);
        
                return;
            }

            // purchaser.Id is filled by CreateOrderPurchaser. If it is still null, the receiver
            // step is skipped and only an error is logged.
            BusinessId localCustomerId = purchaser.Id;
            if (BusinessId.NullId(localCustomerId))
            {
                string message = String.Format("No Order Purchaser Id for Order Id={0}!", BusinessId.DisplayId(order.Id));
				Logger.LogError(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{NoPurchaserId}", this, message);
        
                return;
            }

            // the receiver is optional
            DeliveryReceiver receiver = order.Receiver;
            if (receiver != null)
            {
                // The receiver is handled as a party so it can be compared with the purchaser and
                // turned into a location.
                PartySummary receiverPerson = receiver;

                // See if the receiver is the same as the purchaser.
                // Create a ship to location if the receiver is different.
                // Otherwise, simply use the purchaser's location.
                if (PartySummary.CompareParties(purchaser, receiverPerson) == false)
                {
                    // The candidate location is only built here. It is saved only if no existing
                    // ship-to location of this customer matches it.
                    Location location = receiverPerson.CreatePartyLocation(localCustomerId);
                    
                    // Load any by matching dta
            		System.Collections.ArrayList al = BusinessRegistry.Factory.CreateLocation().Query.QueryShipToLocations(localCustomerId.Value);
                    Location currentLocation = null;
                    
                    // A null query result is treated as the customer having no ship-to locations.
                    if (al != null)
                    {
                        foreach (Location loc in al)
                        {
                            // The first matching location wins. Null entries are skipped.
                            if (loc != null && Location.Compare(location, loc)) {
                                currentLocation = loc;
                                break;
                            }
                        }
                    }

                    if (currentLocation == null) 
                    {
                        // Brand new record.  Mark it as canidate for Order with primary status
                        location.IsPrimary = true;;
                        location.Save();

                        string message = String.Format("Created New Delivery Location with Id={0} for Order Id={1}, GarlavexId={2}!", BusinessId.DisplayId(location.Id), BusinessId.DisplayId(order.Id), BusinessId.DisplayId(order.GarlavexId));
                        Logger.LogNotice(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{NewDeliveryLocation}", this, message);
                              
                        // Must link Delivery information to this new instance so SalesOrder.Save can initialize the related DeliveryLocation in the Order Table
                        order.ShipToId = BusinessId.Copy(location.Id);
                    }
                    else 
                    {
                        string message = String.Format("Using Existing Delivery Location with Id={0} for Order Id={1}, GarlavexId={2}!", BusinessId.DisplayId(currentLocation.Id), BusinessId.DisplayId(order.Id), BusinessId.DisplayId(order.GarlavexId));
                        Logger.LogNotice(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{ExistingDeliveryLocation}", this, message);
                              
                        // Must link Delivery information to the matching instance so SalesOrder.Save can initialize the related DeliveryLocation in the Order Table
                        order.ShipToId = BusinessId.Copy(currentLocation.Id);
                    }
                }
                else
                {
                    // The receiver matches the purchaser, so order.ShipToId is left unchanged.
                    string message = String.Format("Using Purchaser as Delivery Location for Order Id={0}, GarlavexId={1}!", BusinessId.DisplayId(order.Id), BusinessId.DisplayId(order.GarlavexId));
                    Logger.LogNotice(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{PurchaserDeliveryLocation}", this, message);
                          
                }
            }
            else
            {
                // No receiver was sent, so order.ShipToId is left unchanged.
                string message = String.Format("Using purchaser for ShipTo as no receiver included for Order Id={0}, GarlavexId={1}!", BusinessId.DisplayId(order.Id), BusinessId.DisplayId(order.GarlavexId));
                Logger.LogNotice(Logger.Logs.INTEGRATION, "OrderProcess.CreateOrderReceiver()", "{NoReceiver}", this, message);
            }
        }
		#endregion
        
	}
}
