/*
 * Checks the payment method of each selected club membership before orders are created. The club
 * must load, or a BusinessException is thrown, but each membership is loaded on its own by id.
 * Failures are recorded per member in the exceptions list, and the return value is the count of
 * memberships that passed.
 */
using System.Collections;
using GARLAVEX.Platform;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Processes
{
	/// <summary>
	/// Validate club orders.
	/// </summary>
	public class ValidateClubOrders : BusinessProcess
	{
		private int _clubId;
		/// <summary>
		/// Only the keys are used, and each must be a boxed int membership id.
		/// </summary>
		private Hashtable _memberSelections;

		public ValidateClubOrders( int clubId, Hashtable memberSelections ) : base()
		{
			_clubId = clubId;
			_memberSelections = memberSelections;
		}
		public override int Execute( out ArrayList exceptions)
		{
			int validated = 0;
			exceptions = new ArrayList();
			Club club = BusinessRegistry.Factory.CreateClub();

			// Load the club
			if( club.Load( new BusinessId( _clubId ) ) == false )
			{
				throw new BusinessException( "Unable to find the Club.", typeof( Club ), _clubId );
			}

			// Validate the payment method of each selected member
			foreach( int memberShipId in _memberSelections.Keys )
			{
				ClubMembership cm = BusinessRegistry.Factory.CreateClubMembership();
				// A membership that fails to load becomes a "Club Member not found." entry rather
				// than stopping the run.
				if( cm.Load( new BusinessId( memberShipId ) ) == true )
				{
					try
					{
						cm.ValidatePaymentMethod();
						// Any non-BusinessException from validation is not caught and ends
						// Execute.
						validated += 1;		// Only Increment if the payment method is valid.
					}
					catch ( BusinessException e )
					{
						// Falls back to "Membership " plus the id, for example "Membership 42",
						// when the membership has no member.
						string memberName = ( ( cm.Member!=null ) ? (string)cm.Member.Name : "Membership " + memberShipId.ToString() );

						e.EntityInfo = memberName;
						exceptions.Add( e );
					}
				}
				else
				{
					BusinessException e = new BusinessException( "Club Member not found.", typeof( ClubMembership ), memberShipId );
					exceptions.Add( e );
				}
			}

			return validated;
		}
	}
}
