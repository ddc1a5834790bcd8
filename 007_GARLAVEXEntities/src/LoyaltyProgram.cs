/*
 * A Group specialized into a loyalty program with a status, an all-customers flag and a collection
 * of discount-rule associations. A customer belongs through AllCustomers or through an entry in
 * the inherited Memberships. GetAllProgramDiscountRules repeats that test in SQL against the
 * stored tables, loads each matching association, and keeps its rule when the rule is active and
 * enabled for point of sale.
 */
using System;
using System.Collections;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;
using System.Data;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for LoyaltyProgram
	/// </summary>
	public class LoyaltyProgram : Group
	{
		#region Attributes
		private BusinessString	name;
		private EntityCollection _discountRules;
		private DiscountStatus	status;
		private bool			allCustomers;
		#endregion

		public LoyaltyProgram() : base()
		{
			_discountRules = new EntityCollection();
		}

		public DiscountStatus Status
		{
			get { return status; }
			set { status = value; }
		}

		public override BusinessString Name 
		{
			get { return name; }
			set { name = value; }
		}

		public bool AllCustomers
		{
			get { return allCustomers; }
			set { allCustomers = value; }
		}

		public EntityCollection DiscountRules 
		{
			get { return _discountRules; }
			set { _discountRules = value; }
		}	

		/// <summary>
		/// Builds a new association from this program's current Id and stores it in DiscountRules
		/// under the rule Id. Nothing is saved here.
		/// </summary>
		public void AddDiscountRule(BusinessId ruleId)
		{
			LoyaltyDiscountAssoc	discountRuleAssoc;

			discountRuleAssoc				= BusinessRegistry.Factory.CreateLoyaltyDiscountAssoc();
			discountRuleAssoc.ProgramId		= Id;
			discountRuleAssoc.RuleId		= ruleId;
			DiscountRules[ruleId]	= discountRuleAssoc;
		}

		public bool IsActive()
		{
			return status == DiscountStatus.Active;
		}

		/// <summary>
		/// Returns false whenever the customer has no Id, even for an AllCustomers program.
		/// Otherwise it looks the customer Id up in Memberships.
		/// </summary>
		public bool IsCustomerInProgram(Customer customer)
		{
			if	(BusinessId.NullId(customer.Id) == false)
			{
				if	(AllCustomers)
				{
					return true;
				}
				else if (Memberships[customer.Id] != null)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		///  Get all active point-of-sale Discount Rules of active programs associated to the Customer
		/// </summary>
		/// <param name="customer">Customer for whom the discount rules are to be fetched</param>
		/// <returns></returns>
		public static ArrayList GetAllProgramDiscountRules(Customer customer)
		{
			ArrayList					discountRules; 
			discountRules = new ArrayList();

			EventContext	eventContext		= new EventContext();
			eventContext.Dictionary["Customer"] = customer;

			String[]		columnNames;
			string			sql;

			columnNames = new String[] { "Id" };

			sql		= string.Format(
				@"select distinct a.Id from garlavex_loyaltydiscountassoc a, garlavex_loyaltyprogram b where a.ProgramId = b.Id and b.Status = 0 AND(b.AllCustomers = 1 OR b.Id in (select ProgramId from garlavex_LoyaltyMembership where PartyId = {0}))",
				customer.Id.Value);

			LoyaltyProgram	loyaltyProgram	= BusinessRegistry.Factory.CreateLoyaltyProgram();

			DataSet			dataSet			= loyaltyProgram.EntityMapper.PerformQuery(sql, columnNames);

			if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
			{
				return discountRules;
			}

			// Each row's association is loaded separately, and reading Rule then loads the rule as
			// well. Rows whose load fails are skipped. The same rule can be added more than once
			// if several associations point to it.
			foreach(DataRow row in dataSet.Tables[0].Rows)
			{
				LoyaltyDiscountAssoc loyaltyProgramDiscountAssoc = new LoyaltyDiscountAssoc();

				// Load the data associated with the program
				if (loyaltyProgramDiscountAssoc.Load( new BusinessId((int)row["Id"])))
				{
					// The mask test passes when ChannelFilter includes the POS flag, for example
					// POS combined with another channel.
					if ((loyaltyProgramDiscountAssoc.Rule.Status == DiscountStatus.Active) && 
							((loyaltyProgramDiscountAssoc.Rule.ChannelFilter & ChannelType.POS) == ChannelType.POS))
					{
						discountRules.Add(loyaltyProgramDiscountAssoc.Rule);
					}
				}
			}
			
			return discountRules;
		}
	}
}
