/*
 * Holds a customer's account, payment card, pricing and loyalty data on top of Person. Query is
 * taken from the base EntityMapper and supplies club-membership checks and new account numbers.
 * Loyalty balances and discount rules are loaded on first read. LoyaltyAlertMsg scans them to find
 * a purchase-history rule the customer is close to reaching. Save fills in a missing account
 * number, saves the base entity, then saves any loyalty balances that were loaded.
 */
using System;
using System.Collections;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Customer.
	/// </summary>
	public class Customer : Person
	{
		/* -- Customer Query Reference -- */
		private ICustomerQuery _query = null;
		/// <summary>
		/// Caches the mapper cast. When the installed mapper does not implement ICustomerQuery,
		/// every read throws instead of returning null.
		/// </summary>
		public ICustomerQuery Query
		{
			get
			{
				if (_query == null)
					_query = EntityMapper as ICustomerQuery;
				if (_query == null)
				{
					String msg = String.Format("Customer query type is not supported by the installed Application Connector");
					throw new Exception(msg);
				}
				return _query;
			}
		}

		// private properties
		BusinessMoney accountBalance;
		BusinessMoney creditLimit;

		private PriceLevel _priceLevel;
		private bool _isTaxExempt;
		private BusinessString _customText1;
		private BusinessString _customText2;
		private BusinessString _customText3;
		private BusinessString _creditCard;
		private BusinessString _cardSecurityCode;
		private BusinessString _expiration;
		private BusinessString _loyaltyCardNumber;
		private decimal _loyaltyBalance;
		private decimal _loyaltyPoints;
		double customNumber1;

		private EntityCollection _loyaltyBalances;

		private ArrayList _discountRules;

		public BusinessMoney AccountBalance
		{
			get {return accountBalance;}
			set {accountBalance = value;}
		}

		public BusinessMoney CreditLimit
		{
			get {return creditLimit;}
			set {creditLimit = value;}
		}

		public double CustomNumber1
		{
			get {return customNumber1;}
			set {customNumber1 = value;}
		}

		public bool IsClubMember
		{
			get
			{
				// Asks the query on each read; the answer is not cached.
				return Query.IsCustomerClubMember(Id.Value);
			}
		}

		public PriceLevel PriceLevel
		{
			get {return _priceLevel;}
			set {_priceLevel = value;}
		}

		public bool IsTaxExempt
		{
			get {return _isTaxExempt;}
			set {_isTaxExempt = value;}
		}

		public BusinessString CustomText1
		{
			get {return _customText1;}
			set {_customText1 = value;}
		}

		public BusinessString CustomText2
		{
			get {return _customText2;}
			set {_customText2 = value;}
		}

		public BusinessString CustomText3
		{
			get {return _customText3;}
			set {_customText3 = value;}
		}

		public BusinessString CreditCard
		{
			get {return _creditCard;}
			set {_creditCard = value;}
		}

		public BusinessString CardSecurityCode
		{
			get {return _cardSecurityCode;}
			set {_cardSecurityCode = value;}
		}

		public BusinessString Expiration
		{
			get {return _expiration;}
			set {_expiration = value;}
		}

		public decimal LoyaltyBalance
		{
			get {return _loyaltyBalance;}
			// Rounds to 2 decimals with Math.Round's default to-even rule, so 2.345 is stored as
			// 2.34 and 2.355 as 2.36.
			set {_loyaltyBalance = Math.Round(value,2);}
		}

		public BusinessString LoyaltyCardNumber
		{
			get {return _loyaltyCardNumber;}
			set {_loyaltyCardNumber = value;}
		}

		public decimal LoyaltyPoints
		{
			get {return _loyaltyPoints;}
			set {_loyaltyPoints = value;}
		}

		public EntityCollection LoyaltyBalances
		{
			get 
			{
				// Loaded once per instance. When Id is null, an empty collection is cached and is
				// not reloaded after an Id is assigned.
				if (_loyaltyBalances == null)
				{
					_loyaltyBalances = new EntityCollection();
					if (Id != null)
					{
						//CustomerRuleAssoc
						ArrayList list = BusinessRegistry.Factory.CreateCustomerRuleAssoc().Search("CustomerId", Id.Value);
						foreach (CustomerRuleAssoc balance in list)
						{
							// Balances are indexed by ProductId.
							_loyaltyBalances[balance.ProductId] = balance;
						}
					}
				}
				return _loyaltyBalances;
			}
		}

		public ArrayList DiscountRules
		{
			get 
			{
				// Loads every discount rule from the factory once, without filtering by customer.
				if (_discountRules == null)
				{
					DiscountRule dmdr = BusinessRegistry.Factory.CreateDiscountRule();
					_discountRules = dmdr.GetAll();
				}
				return _discountRules;
			}
		}

		/// <summary>
		/// Returns the notify message of the first purchase-history rule within reach, taking
		/// balances in order and all rules for each one. It returns "" when no rule is within
		/// reach. Reading it loads both collections if needed. Weight triggers have no case and
		/// never match.
		/// </summary>
		public string LoyaltyAlertMsg
		{
			get
			{
				foreach (CustomerRuleAssoc balance in LoyaltyBalances.Entities)
				{
					foreach (DiscountRule rule in DiscountRules)
					{
						if (rule.DiscountRuleType == DiscountRuleType.PurchaseHistoryDiscount)
							switch (rule.TriggerType)
							{
								case DiscountTriggerType.Amount:
									// Example: with Balance 90, NotifyWithinX 10 and TriggerAmount
									// 100, the sum 100 reaches the trigger and the message is
									// returned.
									if ((balance.Balance.Value + rule.NotifyWithinX) >= rule.TriggerAmount)
										return rule.WithinXNotifyMsg;
									break;
								case DiscountTriggerType.Quantity:
									if ( balance.QtyBalance.Value + (float)rule.NotifyWithinX >= rule.TriggerQty)
										return rule.WithinXNotifyMsg;
									break;
								case DiscountTriggerType.Points:
									// Uses the customer's own LoyaltyPoints, so this test gives
									// the same result for every balance in the loop.
									if ( LoyaltyPoints + rule.NotifyWithinX >= rule.TriggerPoints)
										return rule.WithinXNotifyMsg;
									break;
							}
					}
				}
				return "";
			}
		}


		public Customer()
		{
			_loyaltyBalances = null;
			// Set through the property, so the rounding rule applies from the start.
			LoyaltyBalance = 0;
		}

		public override void Save(bool isEntitySync)
		{
			// The account number is assigned before the base save so that it is stored with the
			// record.
			if (AccountNumber == null)
			{
				AccountNumber = this.Query.GetNextAccountNumber();
			}

			base.Save(isEntitySync);

			// Reads the field rather than the property, so balances that were never loaded are not
			// loaded just to be saved.
			if (_loyaltyBalances != null)
			{
				foreach (CustomerRuleAssoc loyaltyBalance in _loyaltyBalances.Entities)
				{
					 loyaltyBalance.Save();
				}
			}
		}

		/// <summary>
		/// A plain save is a save with isEntitySync false.
		/// </summary>
		public override void Save()
		{
			Save(false);
		}

		/// <summary>
		/// After the base copy, the target's account number is filled only when it is null or
		/// empty, so an existing number survives. The loyalty balance and points are always
		/// overwritten. A target that is not a Customer receives only the base copy.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo)
		{
			base.DataSyncCopyTo(entityTo);

			Customer customer = entityTo as Customer;
			if (customer == null)
				return;

			if (customer.AccountNumber == null || (string)customer.AccountNumber == "")
				customer.AccountNumber = BusinessString.Copy(AccountNumber);
            customer.LoyaltyBalance = this.LoyaltyBalance;
			customer.LoyaltyPoints = this.LoyaltyPoints;
		}
	}
}
