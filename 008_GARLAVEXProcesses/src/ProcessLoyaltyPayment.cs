/*
 * Pays an amount from a customer's loyalty balance. Execute reads AmountTendered and CustomerId
 * from the context dictionary and loads the customer. It rejects an unknown customer or an amount
 * above the balance, and otherwise subtracts the amount and saves. Each failure path, including
 * exceptions, stores a UserAlert under "UserAlert" and returns false.
 */
using System;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Processes
{
	public class ProcessLoyaltyPayment : BusinessProcess 
	{
		#region Object Construction
		public ProcessLoyaltyPayment()
		{
		}
		#endregion
		
	 	#region Operations
        public override bool Execute(EventContext context)
        {
        	bool status = false;
			UserAlert userAlert = new UserAlert();
			userAlert.Alert = UserAlert.AlertType.None;
				        	
        	Customer theCustomer = BusinessRegistry.Factory.CreateCustomer();
            try
            {
            	// These unboxing casts need the entries to be exactly decimal and int. Any other
            	// type throws, and the catch turns that into an "Error=" alert.
            	decimal amountTendered = (decimal) context.Dictionary["AmountTendered"];
            	
				int customerId = (int)context.Dictionary["CustomerId"];
            	if (customerId == 0  || theCustomer.Load(new BusinessId(customerId)) == false) {
            		userAlert.Message = String.Format("The customer was not found.");
			        context.Dictionary["UserAlert"] = userAlert;
		            return false;
            	}
            	
            	// An amount equal to the balance is accepted: a balance of 20.00 and a tendered
            	// amount of 20.00 leaves 0.00.
            	if (amountTendered > theCustomer.LoyaltyBalance) {
            		userAlert.Message = String.Format("The amount entered was more than the customer's loyalty balance: {0:C}", theCustomer.LoyaltyBalance);
			        context.Dictionary["UserAlert"] = userAlert;
		            return false;
            	}
            	
            	// Reduce the balance
           		theCustomer.LoyaltyBalance = theCustomer.LoyaltyBalance - amountTendered;
           		theCustomer.Save();
				status = true;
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
