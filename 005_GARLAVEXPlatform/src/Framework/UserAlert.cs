namespace GARLAVEX.Platform.Framework
{
	public class UserAlert : Entity
	{
		public enum AlertType
		{	
			Cashier,
			Shopper,
			Manager,
			Owner
		}
		public string Message;
		public AlertType Alert;
	}
}
