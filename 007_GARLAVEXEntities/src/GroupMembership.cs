/*
 * Represents membership in a subscriber group. The opt-in state is stored as an int whose intended
 * values are the OptInState ordinals.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Membership.
	/// </summary>
	public class GroupMembership : Membership
	{
		public enum OptInState
		{
			none,
			optedIn,
			optedOut
		}

		private int _optinState;

		public SubscriberGroup Group
		{
			get
			{
				return MembershipGroup as SubscriberGroup;
			}
		}

		public int MembershipState
		{
			get
			{
				// Holds any int; values are not checked against OptInState.
				return _optinState;
			}
			set
			{
				_optinState = value;
			}
		}

		public GroupMembership()
			: base(typeof(SubscriberGroup))
		{
		}
	} 
}
