using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// The all important Price entity.  Different prices can be set for POS that do multilevel pricing.
	/// Every business is different.  While one business may hava a service based cost in addition to 
	/// the price of perhaps an <c>Product</c> or more products, this entity provides the
	/// level of detail that is required of many business especially in the field of
	/// home-audio/video, mobile/electronics, or other majorly big ticket environments
	/// </summary>
	public class Price : Entity
	{
		/// <summary>
		/// All price levels start null; nothing here orders the levels or ties them to Base or
		/// MSRP.
		/// </summary>
		private BusinessMoney _base;
		private BusinessMoney _msrp;
		/// <summary>
		/// Levels 1 to 3 are separate price tiers; which customers get which level is decided
		/// outside this class.
		/// </summary>
		private BusinessMoney _level1;
		private BusinessMoney _level2;
		private BusinessMoney _level3;
		
		/// <summary>
		/// The base price of an product or service
		/// </summary>
		public BusinessMoney Base
		{
			set{ _base = value;}
			get{ return _base;}
		}

		/// <summary>
		/// The Manufactures Suggested Reail Price of a product or service
		/// </summary>
		public BusinessMoney MSRP
		{
			set{ _msrp = value;}
			get{ return _msrp;}
		}
	
		/// <summary>
		/// The Level 1 price of an product or service such as the premier or preferred customer price
		/// </summary>
		public BusinessMoney Level1
		{
			set{ _level1 = value;}
			get{ return _level1;}
		}
	
		/// <summary>
		/// The Level 2 price of an product or service such as the executive customer price
		/// </summary>
		public BusinessMoney Level2
		{
			set{ _level2 = value;}
			get{ return _level2;}
		}

		/// <summary>
		/// The Level 3 price of an product or service such as the family member price
		/// </summary>
		public BusinessMoney Level3
		{
			set{ _level3= value;}
			get{ return _level3;}
		}
	}
}
