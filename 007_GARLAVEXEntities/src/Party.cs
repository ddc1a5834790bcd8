/*
 * Base entity for a party: an account number, name and contact details, locations, group, event
 * and club collections, and a notes history. The constructor creates every collection and marks
 * the signup source as POS. The Add methods create each record through the registry factory and
 * link it back to this party. They store it under the target Id, recreating the collection first
 * if it was set to null. Write-only one-off setters call those methods with fixed defaults.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

using GARLAVEX.Platform.Entities;


namespace GARLAVEX.Entities
{
	/// <summary>
	/// Represents a party with an account number, contact details, shipping
	/// locations, memberships, event replies and a notes history.
	/// </summary>
	[XmlInclude(typeof(NoteHistory))]
	public class Party : Entity
	{
		private Location	_billingLocation;
		private EntityCollection _shippingLocations;

		private BusinessString	_accountNumber;

		private BusinessString _name;
		private Email _email;
		private Phone _phone;
		private Phone _cell;
		private Phone _fax;
		private Address _address;

		/// <summary>
		/// The constructor leaves this, the billing location, the address and the contact fields
		/// unset.
		/// </summary>
		private BusinessId _primaryShipLocationId;

		private EntityCollection _groupMemberships;
		private EntityCollection _eventRSVPs;
		private EntityCollection _clubMemberships;

		private EntityCollection _notesHistory;

		private SignupSource _signupSource;

		#region Properties

		/// <summary>
		/// Customer's account number.
		/// </summary>
		public virtual BusinessString AccountNumber
		{
			get { return this._accountNumber; }
			set { this._accountNumber = value; }
		}

		public override BusinessString Name
		{
			get {return this._name;}
			set {this._name = value;}
		}

		/// <summary>
		/// Reads and writes the same field as AccountNumber, so setting either one changes both.
		/// </summary>
		public override BusinessString DomainId
		{
			get {return this._accountNumber;}
			set {this._accountNumber = value;}
		}

		// used for views/presentation layer code that needs to utilize business-logic-layer sorting 
		public override string DomainIdPropName {get {return "AccountNumber";}}

		public Email EMail
		{
			get {return this._email;}
			set {this._email = value;} 
		}

		public Phone Phone
		{
			get {return this._phone;}
			set {this._phone = value;} 
		}

		public Phone Cell
		{
			get {return this._cell;}
			set {this._cell = value;} 
		}

		public Phone Fax
		{
			get {return this._fax;}
			set {this._fax = value;} 
		}

		public BusinessId PrimaryShipLocationId
		{
			get {return this._primaryShipLocationId;}
			set {this._primaryShipLocationId = value;} 
		}

		public Address Address
		{
			get {return this._address;}
			set {this._address = value;}
		}

		public Location BillingLocation
		{
			get {return this._billingLocation;}
			set {this._billingLocation = value;}
		}

		public EntityCollection ShippingLocations
		{
			get {return this._shippingLocations;}
			set {this._shippingLocations = value;}
		}

		public EntityCollection GroupMemberships
		{
			get {return this._groupMemberships;}
			set {this._groupMemberships = value;}
		}

		public EntityCollection EventRSVPs
		{
			get {return this._eventRSVPs;}
			set {this._eventRSVPs = value;}
		}

		public EntityCollection ClubMemberships
		{
			get {return this._clubMemberships;}
			set {this._clubMemberships = value;}
		}

		public EntityCollection NotesHistory
		{
			get {return this._notesHistory;}
			set {this._notesHistory = value;}
		}

		public SignupSource SignupSource
		{
			get {return this._signupSource;}
			set {this._signupSource = value;}
		}

		#region One Off settors used for OCP / DTO

		/// <summary>
		/// Adds a note attributed to "system"; unlike the Add methods, this throws if NotesHistory
		/// was set to null.
		/// </summary>
		public string NewNote
		{
			set {this.NotesHistory.Add(new NoteHistory("system", value));}
		}

		/// <summary>
		/// Defaults used by these setters: group opt-in none, RSVP attending with an empty comment,
		/// and club pickup with an empty comment.
		/// </summary>
		public BusinessId NewGroupSubscription
		{
			set {this.AddGroupMembership(value, GroupMembership.OptInState.none);}
		}

		public BusinessId NewEventRSVP
		{
			set {this.AddEventRSVP(value, EventRSVP.RSVPState.attending, "");}
		}

		public BusinessId NewClubMembership
		{
			set {this.AddClubMembership(value, ClubMembership.ShippingPreference.Pickup, "");}
		}

		#endregion

		/// <summary>
		/// The membership is created via the factory, pointed back at this party and stored under
		/// groupId. The state is kept as the int value of the enum.
		/// </summary>
		public void AddGroupMembership(BusinessId groupId, GroupMembership.OptInState optInState)
		{
			GroupMembership membership = BusinessRegistry.Factory.CreateGroupMembership();
			membership.GroupId = groupId;
			membership.Member = this;
			membership.MembershipState = (int)optInState;
			if (this.GroupMemberships == null)
				this.GroupMemberships = new EntityCollection();
			this.GroupMemberships[groupId] = membership;
		}

		public void AddEventRSVP(BusinessId eventId, EventRSVP.RSVPState rsvpState, string comment)
		{
			EventRSVP eventRSVP = BusinessRegistry.Factory.CreateEventRSVP();
			eventRSVP.EventId = eventId;
			eventRSVP.Member = this;
			eventRSVP.RsvpState = (int)rsvpState;
			eventRSVP.Comment = comment;
			if (this.EventRSVPs == null)
				this.EventRSVPs = new EntityCollection();
			this.EventRSVPs[eventId] = eventRSVP;
		}

		public void AddClubMembership(BusinessId clubId, ClubMembership.ShippingPreference shipPreference, string comment)
		{
			ClubMembership clubMembership = BusinessRegistry.Factory.CreateClubMembership();
			clubMembership.ClubId = clubId;
			clubMembership.Member = this;
			clubMembership.ShipPreference = shipPreference;
			// The club comment is wrapped in a BusinessString, while the RSVP comment above is
			// assigned as passed.
			clubMembership.Comment = new BusinessString(comment);
			if (this.ClubMemberships == null)
				this.ClubMemberships = new EntityCollection();
			this.ClubMemberships[clubId] = clubMembership;
		}

		#endregion

		/// <summary>
		/// Creates all five collections so the Add methods and NewNote can be used immediately.
		/// </summary>
		public Party()
		{
			this._shippingLocations = new EntityCollection();
			this._groupMemberships = new EntityCollection();
			this._eventRSVPs = new EntityCollection();
			this._clubMemberships = new EntityCollection();
			this._notesHistory = new EntityCollection();
			this.SignupSource = SignupSource.POS;
		}
	}
}
