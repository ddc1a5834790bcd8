/*
 * Specializes Membership for loyalty programs. ProgramId is another name for GroupId, and the base
 * constructor is told to create LoyaltyProgram instances when the group loads.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for LoyaltyMembership
	/// </summary>
	public class LoyaltyMembership : Membership
	{
		public BusinessId ProgramId
		{
			get { return GroupId; }
			set { GroupId = value; }
		}

		public LoyaltyProgram Program
		{
			get { return MembershipGroup as LoyaltyProgram; }
		}

		public LoyaltyMembership() : base(typeof(LoyaltyProgram)) {}
	}
}
