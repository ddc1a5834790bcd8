/*
 * Finalizes a web store order with the Central web service when a cashier takes a payment. Execute
 * loads the order given by OrderId and requires a non-null GarlavexId. It then sends a
 * FinalizeOrder request carrying the site id, site key, that id and the tendered amount. The reply
 * becomes a UserAlert stored under "UserAlert", and true is returned only when Central answers
 * Success.
 */
using System;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Processes.CentralWebService;

namespace GARLAVEX.Processes
{
	public class ProcessWebStorePayment : BusinessProcess 
	{
		#region Object Construction
		public ProcessWebStorePayment()
		{
		}
		#endregion
		
	 	#region Operations
        public override bool Execute(EventContext context)
        {
        	bool status = false;
			UserAlert userAlert = new UserAlert();
			userAlert.Alert = UserAlert.AlertType.None;
				        	
        	SalesOrder theOrder = BusinessRegistry.Factory.CreateSalesOrder();
            try
            {
            	int orderId = (int)context.Dictionary["OrderId"];
            	decimal amountTendered = (decimal) context.Dictionary["AmountTendered"];

            	// An id of 0 and an order that cannot be loaded get the same message as a non-web
            	// order, so the alert does not tell these cases apart.
            	if (orderId == 0  || theOrder.Load(new BusinessId(orderId)) == false) {
            		userAlert.Message = String.Format("The Order selected is not a Web Store generated order.");
			        context.Dictionary["UserAlert"] = userAlert;
		            return false;
            	}
            	
            	if (BusinessId.NullId(theOrder.GarlavexId)) {       		
            		userAlert.Message = String.Format("The Order selected is not a Web Store generated order.");
			        context.Dictionary["UserAlert"] = userAlert;
		            return false;
            	}
            	
            	// Contact Central with a Finalize Order Action
                Central central = new Central();
                // This replaces the proxy's default endpoint with a fixed staging endpoint before
                // the call is made.
                if (GlobalRegistry.MachineConfig.UseCentralStaging) {
                	central.Url = "http://203.0.113.10/CentralV4/Central.asmx";
                }
                
                COrderIn oin = new COrderIn();
                oin.SiteID = GlobalRegistry.MachineConfig.SiteId;
                oin.SiteKey = GlobalRegistry.MachineConfig.SiteKey;
                // The action is sent as the enum member's name, "FinalizeOrder", not as its
                // number.
                oin.Action = CTRLOrderAction.FinalizeOrder.ToString();
                oin.OrderID = theOrder.GarlavexId.Value;
                
                // Amount from the Cashier
                oin.Total = System.Convert.ToDouble(amountTendered);
                COrderOut oout = central.ProcessOrder(oin);
                if (oout != null) {
                	string resultXML = (oout.TransInfo == null) ? "" : oout.TransInfo;
					// Any other code, such as CentralBusy or BadAccessKey, is reported with
					// Central's TransInfo text and the order id, and status stays false.
					if (oout.ResultCode != CTRLResult.Success) {
		            	userAlert.Message = String.Format("Result:{0} - Id={1}", resultXML, oin.OrderID.ToString());
					}
					else {
		            	userAlert.Message = String.Format("  {0}", resultXML);
						status = true;
					}
		            context.Dictionary["UserAlert"] = userAlert;
                }
                else {
                	userAlert.Message = String.Format("Unable to call server. Id={0}", oin.OrderID.ToString());
		            context.Dictionary["UserAlert"] = userAlert;
                }
            }
            catch (Exception e)
            {
				userAlert.Message = String.Format("Error={0}", e.Message);
		        context.Dictionary["UserAlert"] = userAlert;
            }
            
            return status;
        }
		#endregion
	}
}
