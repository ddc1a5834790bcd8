using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for LoyaltyDiscountAssoc
	/// </summary>
	public class LoyaltyDiscountAssoc : GARLAVEX.Platform.Entity
	{
		#region Attributes
		/// <summary>
		/// Links a loyalty program to one of its discount rules; Ordinal gives the rule's position.
		/// </summary>
		private BusinessId		programId;
		private LoyaltyProgram	program;
		private BusinessId		ruleId;
		private DiscountRule	rule;
		private int				ordinal;
		#endregion
		private ILoyaltyDiscountQuery _query = null;


		public LoyaltyDiscountAssoc() : base()
		{
		}

		public BusinessId ProgramId
		{
			get { return programId; }
			set { programId = value; }
		}
		public BusinessId RuleId
		{
			get { return ruleId; }
			set { ruleId = value; }
		}
		public int Ordinal
		{
			get { return ordinal; }
			set { ordinal = value; }
		}

		/// <summary>
		/// Gets ILoyaltyDiscountQuery interface for the installed application connector 
		/// </summary>
		public ILoyaltyDiscountQuery Query
		{
			// The query interface is the entity mapper itself; a connector that does not implement
			// it throws on every access.
			get
			{ 				
				if (_query == null)
				{
					_query = this.EntityMapper as ILoyaltyDiscountQuery; 
				} 

				if (_query == null)
				{
					String	exceptionMessage;
					exceptionMessage = string.Format("LoyaltyDiscountAssoc query type is not supported by the installed Application Connector");
					throw new Exception(exceptionMessage);
				}

				return _query;
			}
		}

		/// <summary>
		/// Lazily loaded from ProgramId, which must be non-null and non-empty; a failed load
		/// returns null and is retried on the next read.
		/// </summary>
		public LoyaltyProgram Program
		{
			get
			{
				if (program == null && BusinessId.NullId(ProgramId) == false)
				{
					program = BusinessRegistry.Factory.CreateLoyaltyProgram();
					if (program.Load(ProgramId) == false)
					{
						program = null;
					}
				}

				return program;
			}
			// A program without a local Id is resolved by GarlavexId, then GlobalId; ProgramId is
			// left unchanged if neither resolves. Unlike the transaction, the Id is assigned
			// directly rather than copied.
			set
			{
				program = value;

				if (program != null && BusinessId.NullId(program.Id) == false)
				{
					ProgramId = program.Id;
				}
				else if (program != null)
				{
					LoyaltyProgram	newProgram		= BusinessRegistry.Factory.CreateLoyaltyProgram();

					// If the program has a valid GarlavexId, then pull from the Central
					if (!BusinessId.NullId(program.GarlavexId) && newProgram.LoadByGarlavexId(program.GarlavexId))
					{
						program = newProgram;
					}
					// Otherwise, look to see if we can retrieve the item based on the globalId
					else if (program.GlobalId != null 
						&& newProgram.LoadByGlobalId(program.GlobalId))
					{
						program = newProgram;
					}

					if (program != null && BusinessId.NullId(program.Id) == false)
					{
						ProgramId = program.Id;
					}
				}
			}
		}
		/// <summary>
		/// Same lazy load and resolution rules as Program, applied to RuleId.
		/// </summary>
		public DiscountRule Rule
		{
			get
			{
				if (rule == null && BusinessId.NullId(RuleId) == false)
				{
					rule = BusinessRegistry.Factory.CreateDiscountRule();					
					if (rule.Load(RuleId) == false)
					{
						rule = null;
					}
				}

				return rule;
			}
			set
			{
				rule = value;

				if (rule != null && BusinessId.NullId(rule.Id) == false)
				{
					RuleId = rule.Id;
				}
				else if (rule != null)
				{
					DiscountRule	newRule		= BusinessRegistry.Factory.CreateDiscountRule();

					// If the rule has a valid GarlavexId, then pull from the Central
					if (!BusinessId.NullId(rule.GarlavexId) && newRule.LoadByGarlavexId(rule.GarlavexId))
					{
						rule = newRule;
					}
					// Otherwise, look to see if we can retrieve the item based on the globalId
					else if (rule.GlobalId != null 
						&& newRule.LoadByGlobalId(rule.GlobalId))
					{
						rule = newRule;
					}

					if (rule != null && BusinessId.NullId(rule.Id) == false)
					{
						RuleId = rule.Id;
					}
				}
			}
		}
	}	
}
