/*
 * Records one RSVP to an event as a membership whose group type is Event. EventId reads and writes
 * the base GroupId. The RSVP state is stored as a plain int.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Membership.
	/// </summary>
	public class EventRSVP : Membership
	{
		public enum RSVPState
		{
			/// <summary>
			/// Implicit numbering: none is 0, attending is 1 and notAttending is 2.
			/// </summary>
			none,
			attending,
			notAttending
		}

		// private properties
		int _rsvpState;
		string _comment;

		public BusinessId EventId 
		{
			get
			{
				return GroupId;
			}
			set
			{
				GroupId = value;
			}
		}
		
		public Event Event
		{
			get
			{
				return MembershipGroup as Event;
			}
		}	

		/// <summary>
		/// Holds any int; values are not checked against RSVPState.
		/// </summary>
		public int RsvpState
		{
			get
			{
				return _rsvpState;
			}
			set
			{
				_rsvpState = value;
			}
		}

		public string Comment
		{
			get
			{
				return _comment;
			}
			set
			{
				_comment = value;
			}
		}

		public EventRSVP()
			: base(typeof(Event))
		{
		}

	}
}
