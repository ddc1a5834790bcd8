/*
 * Builds sales orders for selected members of one club and gathers them in an order group. Execute
 * loads the club and its associations, requires a club order template, then loads the order group
 * given by id or creates and saves a new one. Next it makes one order per selected membership,
 * using the member's own template or falling back to the club's. Per-member BusinessExceptions go
 * into the exceptions list instead of stopping the run; only a missing club, template or order
 * group throws. The group is saved again only when at least one order was added.
 */
using System;
using System.Collections;
using GARLAVEX.Platform;
using GARLAVEX.Entities;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Processes
{
	public class CreateClubOrders : BusinessProcess
	{
		/// <summary>
		/// Id of the club to load; it must exist, or Execute throws.
		/// </summary>
		private int _clubId;
		/// <summary>
		/// Zero or less means "create a new group". CreateOrderGroup overwrites it with the new id
		/// once the group is saved.
		/// </summary>
		private int _orderGroupId;
		/// <summary>
		/// Only the keys are read, and each must be a boxed int membership id, or the foreach
		/// unboxing throws InvalidCastException; the values are ignored.
		/// </summary>
		private Hashtable _memberSelections;

		/// <summary>
		/// After Execute with an initial id of 0, this returns the newly created group's id if Save
		/// assigned one.
		/// </summary>
		public int OrderGroupId
		{
			get { return _orderGroupId; }
		}

		public CreateClubOrders( int clubId, int orderGroupId, Hashtable memberSelections ) : base()
		{
			_clubId = clubId;
			_orderGroupId = orderGroupId;
			_memberSelections = memberSelections;
		}

		/// <summary>
		/// Find the Club Membership in the club using the membership id.
		/// </summary>
		/// <param name="club">Club</param>
		/// <param name="membershipId">Membership Id</param>
		/// <returns>The Club Membership instance if found, otherwise null.</returns>
		private ClubMembership FindClubMembership( Club club, int membershipId )
		{
			// Linear scan that returns the first membership whose Id matches; the result is null
			// when the club, its Memberships or a matching entry is missing.
			ClubMembership membership = null;
			if( club != null && club.Memberships != null)
			{
				foreach( Entity m in club.Memberships.Entities )
				{
					ClubMembership cm = ( ClubMembership )m;
					if( cm != null && cm.Id != null && cm.Id.Value == membershipId )
					{
						membership = cm;
						break;
					}
				}
			}
			return membership;
		}

		/// <summary>
		/// Get order group for this instance.  If instance OrderGroupId is 0, then a new order
		/// group will be created.
		/// </summary>
		/// <param name="club">Club</param>
		/// <returns>OrderGroup instance.</returns>
		private OrderGroup CreateOrderGroup( Club club )
		{
			if( club == null )
			{
				throw new BusinessException( "No club is specified however required to create order group.", typeof( Club ), 0 );
			}

			OrderGroup orderGroup = null;
			// A positive id must load, or the run stops with a logged error before any order is
			// built.
			if( _orderGroupId > 0 )
			{
				orderGroup = BusinessRegistry.Factory.CreateOrderGroup();
				if( orderGroup.Load( new BusinessId( _orderGroupId ) ) == false )
				{
					string errMsg = "Cannot create orders.  The Order Group was not found.";
					Logger.LogError( Logger.Logs.UI, "CreateClubOrders.Execute()", null, this, errMsg );
					throw new BusinessException( errMsg, typeof( OrderGroup ), _orderGroupId );
				}
			}
			else
			{
				orderGroup = BusinessRegistry.Factory.CreateOrderGroup();
				orderGroup.ParentEntityId = club.Id;
				orderGroup.ParentEntityType = new BusinessString( club.GetType().ToString() );
				// The name has the form "Club - {club name} - {today's short date}", formatted
				// with the current culture.
				orderGroup.Name = new BusinessString( string.Format( "Club - {0} - {1}", club.Name.Value, System.DateTime.Today.ToShortDateString() ) );
				orderGroup.Comment = new BusinessString( "Order group created from a Club processing run" );
				// Saved before any orders are added so the group has an id; this save happens even
				// if no order is later created.
				orderGroup.Save();
				if( orderGroup.Id != null )
				{
					_orderGroupId = orderGroup.Id.Value;
				}
			}
			return orderGroup;
		}

		/// <summary>
		/// This process creates orders based on club membership.
		/// </summary>
		public override int Execute( out ArrayList exceptions)
		{
			int ordersProcessed = 0;
			exceptions = new ArrayList();
			Club club = BusinessRegistry.Factory.CreateClub();

			if( club.Load( new BusinessId( _clubId ) ) == false )
			{
				string errMsg = "Cannot create orders.  Club was not found.";
				Logger.LogError( Logger.Logs.UI, "CreateClubOrders.Execute()", null, this, errMsg );
				throw new BusinessException( errMsg, typeof( Club ), _clubId );
			}

			// Load order template
			club.LoadAssociations();

			// First check for valid order template
			if( club.OrderTemplate == null )
			{
				string errMsg = "Cannot create orders.  Order Template was not found.";
				Logger.LogError( Logger.Logs.UI, "CreateClubOrders.Execute()", null, this, errMsg );
				throw new BusinessException( errMsg, typeof( OrderTemplate ), 0 );
			}

			// Create new Order Group
			OrderGroup orderGroup = CreateOrderGroup( club );
			

			// Apply order template to members
			foreach( int memberShipId in _memberSelections.Keys )
			{
				// Membership ids are looked up only within this club's loaded memberships, so an
				// id from another club is reported as not found.
				ClubMembership clubMembership = FindClubMembership( club, memberShipId );
				if( clubMembership != null )
				{
					try
					{
						// A BusinessException thrown here skips this member and is recorded below;
						// any other exception type escapes the loop and ends Execute.
						clubMembership.ValidatePaymentMethod();
						SalesOrder order = null;
						OrderTemplate ordertemplate = clubMembership.OrderTemplate;
						if ( ordertemplate == null )
							ordertemplate = club.OrderTemplate;
						if( ordertemplate != null )
						{
							ClubMembership.ShippingPreference shippingPreference = clubMembership.ShipPreference;
							// Any preference other than Pickup ships to the member.
							bool shipToMember = shippingPreference == ClubMembership.ShippingPreference.Pickup ? false : true;
							// A missing ship service or ship-to id is passed as 0.
							int iShipService = clubMembership.ShipServiceId == null ? 0 : clubMembership.ShipServiceId.Value;
							int iShipTo = clubMembership.ShipToId == null ? 0 : clubMembership.ShipToId.Value;
							order = orderGroup.CreateSalesOrder( ordertemplate, (Customer) clubMembership.Member, club.PriceLevel, SalesChannel.Club,
								shipToMember, iShipService, iShipTo );
						}

						// Reached only when no template is available, or when CreateSalesOrder
						// returned null; it is turned into a recorded per-member error.
						if( order == null )
						{
							throw new BusinessException( "Unable to create order from order template", typeof( ClubMembership ), memberShipId );
						}
						orderGroup.AddOrder( order );
						// The counter rises only after the order is attached to the group.
						ordersProcessed += 1;		// Only Increment if an order is successfully processed.
					}
					catch ( BusinessException e )
					{
						// The member's name label is attached to the exception so callers can
						// report which member failed, with "{NoMemberName}" when no name is
						// available.
						string memberName = ( ( clubMembership != null && clubMembership.Member != null && clubMembership.Member.Name != null ) ? 
							clubMembership.Member.Name.Label : "{NoMemberName}" );

						e.EntityInfo = memberName;
						exceptions.Add( e );
					}
				}
				else
				{
					// Unknown ids get a new exception tagged with the membership id but no
					// EntityInfo.
					BusinessException e = new BusinessException( "Club Member not found.", typeof( ClubMembership ), memberShipId );
					exceptions.Add( e );
				}
			}

			// When every member failed, the group keeps its state from CreateOrderGroup and is not
			// saved again.
			if( orderGroup != null && ordersProcessed > 0 )
			{
				orderGroup.Save();
			}

			return ordersProcessed;
		}
	}
}
