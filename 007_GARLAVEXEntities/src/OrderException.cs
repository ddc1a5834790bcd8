/*
 * Records a named exception reason tied to a party and an order group.
 */
namespace GARLAVEX.Entities
{
	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform;

	public class OrderException : Entity
	{
		private BusinessString _name;
		public BusinessString Reason;
		public BusinessId PartyId;
		public BusinessId OrderGroupId;

		public override BusinessString Name
		{
			get {return this._name;}
			set {this._name = value;}
		}

		public OrderException() { }
	}
}
