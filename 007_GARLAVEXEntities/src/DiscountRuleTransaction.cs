using System;
using System.Data;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for DiscountRuleTransaction
	/// </summary>
	public class DiscountRuleTransaction : GARLAVEX.Platform.Entity
	{
		/// <summary>
		/// Queued discount change destined for the central server; Action decides whether Amount
		/// holds money, points or a quantity, and whether ItemId is used.
		/// </summary>
		private DiscountTransAction		_action;
		private BusinessMoney			_amount;
		private BusinessId				_customerId;
		private BusinessId				_ruleId;
		private BusinessId				_itemId;
		private Customer				_customer;
		private DiscountRule			_rule;

		// Set to 'true' if any of the central calls fail when processing this transaction
		private bool					_centralFailed;
		// To keep track of the number of time this trans failed over to the Central
		private int						_centralTries;

		/// <summary>
		/// A new transaction starts as never tried and not failed against the central server.
		/// </summary>
		public DiscountRuleTransaction() : base()
		{
			_centralFailed	= false;
			_centralTries	= 0;
		}

		public DiscountTransAction Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public BusinessMoney Amount
		{
			get { return _amount; }
			set { _amount = value; }
		}

		public BusinessId CustomerId
		{
			get { return _customerId; }
			set { _customerId = value; }
		}

		public BusinessId RuleId
		{
			get { return _ruleId; }
			set { _ruleId = value; }
		}

		public BusinessId ItemId
		{
			get { return _itemId; }
			set { _itemId = value; }
		}

		public bool CentralFailed
		{
			get {return _centralFailed;}
			set {_centralFailed = value;}
		}

		public int CentralTries
		{
			get {return _centralTries;}
			set {_centralTries = value;}

		}	

		/// <summary>
		/// Lazily loads the customer from CustomerId on first read; a failed load leaves the field
		/// null, so the next read tries again.
		/// </summary>
		public Customer Customer
		{
			get
			{
				// If we don't have an customer table to retrieve the values,
				// see if we can connect to the database and retreive the values
				if (_customer == null && CustomerId != null)
				{
					_customer = BusinessRegistry.Factory.CreateCustomer();
					
					if (_customer.Load(CustomerId)== false)
					{
						// Customer was not loaded, set to null
						_customer = null;
					}
				}					

				return _customer;    
			}
			// A customer without a local Id is swapped for a locally loaded copy, found by
			// GarlavexId first and then GlobalId; if neither lookup succeeds CustomerId keeps its
			// previous value.
			set
			{
				_customer = value;  

				if (_customer != null && !BusinessId.NullId(_customer.Id) )
				{
					// Copied so that later changes to the customer's Id do not alter this
					// transaction's CustomerId.
					CustomerId = BusinessId.Copy(_customer.Id);
				}
				else if (_customer != null)
				{
					Customer	newCustomer	= BusinessRegistry.Factory.CreateCustomer();

					// If the Customer has a valid GarlavexId, then pull from the Central
					if (!BusinessId.NullId(_customer.GarlavexId) && newCustomer.LoadByGarlavexId(_customer.GarlavexId))
					{
						_customer = newCustomer;
					}
					// Otherwise, look to see if we can retrieve the item based on the globalId
					else if (_customer.GlobalId != null 
						&& newCustomer.LoadByGlobalId(_customer.GlobalId))
					{
						_customer = newCustomer;
					}

					if (_customer != null && !BusinessId.NullId(_customer.Id) )
					{
						CustomerId = BusinessId.Copy(_customer.Id);
					}
				}
				
			}
		}		

		/// <summary>
		/// Lazy load and identity resolution follow the same rules as Customer, using RuleId.
		/// </summary>
		public DiscountRule Rule
		{
			get
			{
				// If we don't have an rule table to retrieve the values,
				// see if we can connect to the database and retreive the values
				if (_rule == null && RuleId != null)
				{
					_rule = BusinessRegistry.Factory.CreateDiscountRule();
					
					if (_rule.Load(RuleId)== false)
					{
						// Rule was not loaded, set to null
						_rule = null;
					}
				}					

				return _rule;    
			}
			set
			{
				_rule = value;  

				if (_rule != null && !BusinessId.NullId(_rule.Id) )
				{
					RuleId = BusinessId.Copy(_rule.Id);
				}
				else if (_rule != null)
				{
					DiscountRule	newRule	= BusinessRegistry.Factory.CreateDiscountRule();

					// If the Rule has a valid GarlavexId, then pull from the Central
					if (!BusinessId.NullId(_rule.GarlavexId) && newRule.LoadByGarlavexId(_rule.GarlavexId))
					{
						_rule = newRule;
					}
					// Otherwise, look to see if we can retrieve the item based on the globalId
					else if (_rule.GlobalId != null 
						&& newRule.LoadByGlobalId(_rule.GlobalId))
					{
						_rule = newRule;
					}

					if (_rule != null && !BusinessId.NullId(_rule.Id) )
					{
						RuleId = BusinessId.Copy(_rule.Id);
					}
				}
			}
		}		


		/// <summary>
		/// Lists each customer with pending transactions that have not failed centrally and that
		/// have a central id above zero; customers without one are left out.
		/// </summary>
		public DataSet GetNewTransactionCustomers()
		{
			string				sql;
			string[]			columnNames;
			columnNames = new string[] {"CustomerId", "CustomerGarlavexId"};	

			// The format string has no placeholders, so string.Format returns the SQL unchanged.
			sql		=		string.Format(@"select distinct CustomerId, b.GarlavexId as CustomerGarlavexId from garlavex_DiscountRuleTrans a, garlavex_customer b where a.CentralFailed=0 and a.CustomerId = b.RMSId and b.GarlavexId > 0");

			return EntityMapper.PerformQuery(sql, columnNames);
		}

		/// <summary>
		/// The inner join drops transactions whose rule no longer exists; the left join keeps
		/// transactions with no matching product, leaving ProductGarlavexId null.
		/// </summary>
		public DataSet GetCustomerTransactions(BusinessId customerId)
		{
			string				sql;
			string[]			columnNames;
			columnNames = new string[] {"Id", "Action", "Amount", "DiscountGarlavexId", "ProductGarlavexId"};	

			sql		=		string.Format(
				@"select a.Id, a.Action, a.Amount, b.GarlavexId as DiscountGarlavexId, c.GarlavexId as ProductGarlavexId
				from garlavex_discountruletrans a
					join garlavex_discountrule b
						on b.Id = a.RuleId 
					left join garlavex_product c
						on c.RMSId = a.ItemId
				where a.CustomerId = {0}",
				(int)customerId);

			return EntityMapper.PerformQuery(sql, columnNames);
		}

		/// <summary>
		/// Loyalty amounts are rounded to two decimals before queuing, e.g. 12.345 becomes 12.34
		/// under the default banker's rounding; the other factory methods store their value
		/// unrounded.
		/// </summary>
		public static void CreateLoyaltyAmountUpdateTrans(BusinessId customerId, BusinessId ruleId, decimal amount)
		{
			DiscountRuleTransaction		trans;
			
			trans				= new DiscountRuleTransaction();
			trans.Action		= DiscountTransAction.UpdateLoyaltyAmount;
			trans.CustomerId	= customerId;
			trans.RuleId		= ruleId;
			trans.Amount		= new BusinessMoney(Math.Round(amount, 2));

			trans.Save();
		}
		public static void CreateLoyaltyPointsUpdateTrans(BusinessId customerId, BusinessId ruleId, decimal points)
		{
			DiscountRuleTransaction		trans;
			
			trans				= new DiscountRuleTransaction();
			trans.Action		= DiscountTransAction.UpdateLoyaltyPoints;
			trans.CustomerId	= customerId;
			trans.RuleId		= ruleId;
			// Points are carried in the money-typed Amount field.
			trans.Amount		= new BusinessMoney(points);

			trans.Save();
		}
		public static void CreateProductAmountUpdateTrans(BusinessId customerId, BusinessId ruleId, BusinessId productId, decimal amount)
		{
			DiscountRuleTransaction		trans;
			
			trans				= new DiscountRuleTransaction();
			trans.Action		= DiscountTransAction.UpdateItemAmount;
			trans.CustomerId	= customerId;
			trans.RuleId		= ruleId;
			trans.ItemId		= productId;
			trans.Amount		= new BusinessMoney(amount);

			trans.Save();
		}
		public static void CreateProductQtyUpdateTrans(BusinessId customerId, BusinessId ruleId, BusinessId productId, decimal quantity)
		{
			DiscountRuleTransaction		trans;
			
			trans				= new DiscountRuleTransaction();
			trans.Action		= DiscountTransAction.UpdateItemQuantity;
			trans.CustomerId	= customerId;
			trans.RuleId		= ruleId;
			trans.ItemId		= productId;
			// The quantity is also carried in Amount, since the transaction has no separate
			// quantity field.
			trans.Amount		= new BusinessMoney(quantity);

			trans.Save();
		}
	}
}
