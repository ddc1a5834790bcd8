using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Membership entities are used to establish relationships between groups and 
	/// parties.  Groups of different types may be created, containing a list 
	/// of customers, and permissions for that group based on the Role of the 
	/// parties in the group.
	/// </summary>
	[DependsOnEntity(typeof(Group), "MembershipGroup")]
	[DependsOnEntity(typeof(Party), "Member")]
	public class Membership : Entity
	{	
		#region Private Attributes
		/// <summary>
		/// Fixes the concrete Group type created by MembershipGroup, so subclasses choose the group
		/// kind through the constructor.
		/// </summary>
		private Type				_groupEntityType;
		public BusinessId			PartyId;
		public BusinessId			GroupId;
		private Party				_member;
		private Group				_group;
		#endregion

		private IMembershipQuery _query = null;


        #region Public Properties
        public IMembershipQuery Query
        {
            get
            {
                if (_query == null)
                {
                    _query = this.EntityMapper as IMembershipQuery;
                }

                if (_query == null)
                {
                    String exceptionMessage;
                    exceptionMessage = string.Format("Club Membership query type is not supported by the installed Application Connector");
                    throw new Exception(exceptionMessage);
                }

                return _query;
            }
        }
       #endregion    

		/// <summary>
		/// Constructor
		/// </summary>
		public Membership( Type groupEntityType) :base()
		{
			_groupEntityType = groupEntityType;
		}

		#region Properties
		/// <summary>
		/// An instance of the party (customer) associated with this membership record.
		/// </summary>
		public Party Member
		{
			get
			{
				// Members are always loaded as Customer, whatever Party type was assigned.
				if (_member == null && PartyId != null)
				{
					_member = BusinessRegistry.Factory.CreateCustomer();

					if (_member.Load(PartyId) == false)
					{
						_member = null;
					}
				}

				return _member;
			}
			// Once PartyId is set, assigning a different member replaces the cached object but
			// never changes PartyId.
			set
			{
				_member = value;

				if (PartyId == null )
				{
					if (_member != null && BusinessId.NullId(_member.Id) == false)
					{
						PartyId = _member.Id;
					}
					else if (_member != null)
					{
						Customer	newCustomer		= BusinessRegistry.Factory.CreateCustomer();

						// If the Customer has a valid GarlavexId, then pull from the Central
						if (!BusinessId.NullId(_member.GarlavexId) && newCustomer.LoadByGarlavexId(_member.GarlavexId))
						{
							_member = newCustomer;
						}
						// Otherwise, look to see if we can retrieve the item based on the globalId
						else if (_member.GlobalId != null 
							&& newCustomer.LoadByGlobalId(_member.GlobalId))
						{
							_member = newCustomer;
						}

						// This check only tests for null, unlike the NullId test above, so an
						// empty Id can still be assigned.
						if (_member != null && _member.Id != null)
						{
							PartyId = _member.Id;
						}
					}
				}
			}
		}

		/// <summary>
		/// An instance of the group associated with this membership record.
		/// </summary>
		public Group MembershipGroup
		{
			get
			{
				if (_group == null && GroupId != null)
				{
					// Instantiate the group using the current cache's EntityFactory.
					// Because EntityFactory is an abstract class, derived factory clasess
					// should override CreateEntity(Type) according to their
					// object-creation needs.
					_group = (Group) BusinessRegistry.Factory.CreateEntity(_groupEntityType);

					if (_group.Load(GroupId)== false)
					{
						_group = null;
					}
				}

				return _group;
			}
			// As with Member, GroupId is kept once set, whatever group is assigned afterwards.
			set
			{
				_group = value;

				if (GroupId == null)
				{
					if (_group != null && BusinessId.NullId(_group.Id) == false)
					{
						GroupId = _group.Id;
					}
					else if (_group != null)
					{
						Group	newGroup		=  (Group) BusinessRegistry.Factory.CreateEntity(_groupEntityType);

						// If the Group has a valid GarlavexId, then pull from the Central
						if (!BusinessId.NullId(_group.GarlavexId) && newGroup.LoadByGarlavexId(_group.GarlavexId))
						{
							_group = newGroup;
						}
						// Otherwise, look to see if we can retrieve the item based on the globalId
						else if (_group.GlobalId != null 
							&& newGroup.LoadByGlobalId(_group.GlobalId))
						{
							_group = newGroup;
						}

						if (_group != null && _group.Id != null)
						{
							GroupId = _group.Id;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the cached member without touching PartyId or resolving identity.
		/// </summary>
		public void SetMember( Party member )
		{
			_member = member;
		}
		#endregion


        public override void Delete()
        {
            Delete(true);
        }

        /// <summary>
        /// base.Delete receives false so that the base class does not record the deletion a second
        /// time.
        /// </summary>
        public override void Delete(bool fMarkDeletedEntity)
        {
            if (fMarkDeletedEntity)
                MarkDeleted();

            base.Delete(false);
        }

        /// <summary>
        /// Records the removal as a DeletedEntity for syncing. An unsaved membership is first
        /// looked up by group and party to obtain its stored record; nothing is recorded if there
        /// is no member or no stored match.
        /// </summary>
        public override void MarkDeleted()
        {
            if (Member != null)
            {
                Membership membership = this;
                if (BusinessId.NullId(Id) && !BusinessId.NullId(GroupId) && !BusinessId.NullId(PartyId)) 
                {
                    membership = Query.GetCustomerMembership(GroupId.Value, PartyId.Value) as Membership;
                }

                if (membership != null)
                {
                    DeletedEntity deletedMembership = DeletedEntity.CreateFromEntity(membership);
                    deletedMembership.GroupId = membership.GroupId;
                    deletedMembership.MemberGlobalId = membership.Member.GlobalId;
                    deletedMembership.MemberGarlavexId = membership.Member.GarlavexId;
                    deletedMembership.Save();
                }
            }
        }
	}
}
