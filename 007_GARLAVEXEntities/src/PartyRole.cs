using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Assigns a role (customer, employee, or supplier) to a specific party.
	/// </summary>
	public class PartyRole : Entity
	{		
		private Type _roleType;
		private Party _party;

		/// <summary>
		/// The type of role being assigned to the party (class) 
		/// </summary>
		public Type RoleType
		{
			set{ _roleType = value;}
			get{ return _roleType;}			
		}

		/// <summary>
		/// The party taking on the role
		/// </summary>
		public Party Party
		{
			set{ _party = value;}
			get{ return _party;}
		}

		/// <summary>
		/// Id and GarlavexId live on the wrapped party; using either before a party is set throws
		/// on null.
		/// </summary>
		override public BusinessId Id
		{
			set{ _party.Id = value;}
			get{ return _party.Id;}
		}
		override public BusinessId GarlavexId
		{
			set{ _party.GarlavexId = value;}
			get{ return _party.GarlavexId;}
		}

		public PartyRole(Party party, Type roleType)
		{
			_roleType = roleType;
			_party = party;
		}
		/// <summary>
		/// Leaves the party unset, so Id and GarlavexId cannot be used until Party is assigned.
		/// </summary>
		public PartyRole(Type roleType)
		{
			_roleType = roleType;
			_party = null;
		}
	}
}
