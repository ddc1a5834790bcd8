/*
 * Pairs a message string with one AlertType value classifying the alert.
 */
namespace GARLAVEX.Platform.Framework
{
	public class UserAlert : Entity
	{
		public enum AlertType
		{	
			Cashier,
			Shopper,
			Manager,
			Owner,
			None,
			Informational
		}
		public string Message;
		public AlertType Alert;
	}
}
