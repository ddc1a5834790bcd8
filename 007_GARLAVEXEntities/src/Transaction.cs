/*
 * Holds one transaction's ids, time and money totals (number, batch, store, ship-to, customer,
 * cashier, total and sales tax), each a settable property with no validation. The constructor
 * creates an empty entry collection, and Query exposes the entity mapper as ITransactionQuery.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class Transaction : Entity
		{
				private BusinessId _transactionNumber;
				private BusinessId _batchNumber;
				private BusinessId _storeId;
				private BusinessId _shipTo;
				private BusinessDateTime _time;
				private BusinessId _customerId;
				private BusinessId _cashierId;
				private BusinessMoney _total;
				private BusinessMoney _salesTax;
				private EntityCollection _entries;

				/// <summary>
				/// Per instance, unlike the static caches in the account map classes: each
				/// transaction casts its own mapper, and Query throws when the cast fails and
				/// retries on the next read.
				/// </summary>
				private ITransactionQuery _query = null;

				public ITransactionQuery Query
				{
						get 
						{ 
								if (_query == null) 
								{
										_query = this.EntityMapper as ITransactionQuery;
								}
								if (_query == null) 
								{
										string errMsg = string.Format("Transaction query type is not supported by the installed Application Connector");
										throw new Exception(errMsg);
								}							
								return _query;
						}
				}


				public Transaction() : base()
				{
						// Built here so a new transaction starts with an empty collection rather
						// than null.
						_entries = new EntityCollection();
				}
				

				public BusinessId TransactionNumber
				{
						get {return _transactionNumber;}
						set {_transactionNumber = value;}
				}

				public BusinessId BatchNumber
				{
						get {return _batchNumber;}
						set {_batchNumber = value;}
				}

				public BusinessId StoreId
				{
						get {return _storeId;}
						set {_storeId = value;}
				}

				public BusinessId ShipTo
				{
						get {return _shipTo;}
						set {_shipTo = value;}
				}

				public BusinessDateTime Time
				{
						get {return _time;}
						set {_time = value;}
				}

				public BusinessId CustomerId
				{
						get {return _customerId;}
						set {_customerId = value;}
				}
				
				public BusinessId CashierId
				{
						get {return _cashierId;}
						set {_cashierId = value;}
				}

				public BusinessMoney Total
				{
						get {return _total;}
						set {_total = value;}
				}

				public BusinessMoney SalesTax
				{
						get {return _salesTax;}
						set {_salesTax = value;}
				}
		}
}
