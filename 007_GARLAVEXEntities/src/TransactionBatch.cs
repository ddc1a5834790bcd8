/*
 * Records one register batch: its status, open and close times, and money totals for sales, tax,
 * tenders, deposits, layaways, discounts, cost of goods and voids. It also holds event counts,
 * three detail collections, and whether and when the batch was processed. Every member is a plain
 * property over a field with no checks or derived values, so totals are only what a caller stores.
 * Query casts the entity mapper to ITransactionBatchQuery and throws when the mapper does not
 * implement it.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class TransactionBatch : Entity
		{
				/// <summary>
				/// Undefined is 0, so it is also the value of an unset field; Open and Close follow
				/// as 1 and 2.
				/// </summary>
				public enum BatchStatus
				{
						Undefined = 0,
						Open = 1,
						Close = 2
				}

				/// <summary>
				/// Undefined (0) is the unset default, so a batch counts as unprocessed until
				/// Processed is assigned. ProcessDate is a separate field and does not change when
				/// Processed changes.
				/// </summary>
				public enum ProcessStatus
				{
						Undefined = 0,
						Processed = 1
				}

				public ITransactionBatchQuery Query
				{
						get 
						{ 
								if (_query == null) 
								{
										_query = this.EntityMapper as ITransactionBatchQuery;
								}
								if (_query == null) 
								{
										string errMsg = string.Format("Transaction Batch query type is not supported by the installed Application Connector");
										throw new Exception(errMsg);
								}							
								return _query;
						}
				}

				/// <summary>
				/// The store id is a plain int, unlike the BusinessId used for RegisterId and in
				/// Transaction, so it starts at 0 rather than null.
				/// </summary>
				private int _storeId;
				private BatchStatus _status;
				private BusinessDateTime _openTime;
				private BusinessDateTime _closeTime;
				private BusinessId _registerId;
				/// <summary>
				/// Every BusinessMoney and BusinessDateTime field starts null and nothing here
				/// fills it in, so readers must handle null totals and times on a batch that was
				/// never loaded.
				/// </summary>
				private BusinessMoney _customerDepositMade;
				private BusinessMoney _customerDepositRedeemed;
				private BusinessMoney _openTotal;
				private BusinessMoney _closeTotal;
				private BusinessMoney _salesTotal;
				private BusinessMoney _taxTotal;
				private BusinessMoney _tenderReceived;
				/// <summary>
				/// TenderReceivedDetail, TenderOverShortDetail and CogsDetail are not created by
				/// the constructor, unlike Transaction's entry collection, so they stay null until
				/// assigned.
				/// </summary>
				private EntityCollection _tenderReceivedDetail;
				private BusinessMoney _tenderChange;
				private BusinessMoney _tenderOverShort;
				private EntityCollection _tenderOverShortDetail;
				private BusinessMoney _discounts;
				private BusinessMoney _cogs;
				private EntityCollection _cogsDetail;
				private BusinessMoney _returnsTotal;
				private BusinessMoney _paidOnAccount;
				private BusinessMoney _paidToAccount;
				private BusinessMoney _layAwayPaid;
				private BusinessMoney _layAwayClosed;
				private BusinessMoney _shippingPaid;
				private BusinessMoney _tenderPaidOut;
				private BusinessMoney _tenderDropped;
				private BusinessMoney _surchargeDebit;
				private BusinessMoney _surchargeCashBack;
				private BusinessMoney _voidTotal;
				/// <summary>
				/// The counts are ints starting at 0, so a new batch reports zero voids, no-sales,
				/// aborted transactions and customers rather than unknown.
				/// </summary>
				private int _voidCount;
				private int _noSaleCount;
				private int _abortedTransactionCount;
				private int _customerCount;
				private ProcessStatus _processed;
				private BusinessDateTime _processDate;

				/// <summary>
				/// Static: the first successful cast is reused by every TransactionBatch, and a
				/// failed cast leaves it null so the next read retries.
				/// </summary>
				private static ITransactionBatchQuery _query;

				public int StoreId {get{return _storeId;} set{_storeId = value;}}
				public BatchStatus Status {get{return _status;} set{_status = value;}}
				public BusinessDateTime OpenTime {get{return _openTime;} set{_openTime = value;}}
				public BusinessDateTime CloseTime {get{return _closeTime;} set{_closeTime = value;}}
				public BusinessId RegisterId {get{return _registerId;} set{_registerId = value;}}
				public BusinessMoney CustomerDepositMade {get{return _customerDepositMade;} set{_customerDepositMade = value;}}
				public BusinessMoney CustomerDepositRedeemed {get{return _customerDepositRedeemed;} set{_customerDepositRedeemed = value;}}
				public BusinessMoney OpenTotal {get{return _openTotal;} set{_openTotal = value;}}
				public BusinessMoney CloseTotal {get{return _closeTotal;} set{_closeTotal = value;}}
				public BusinessMoney SalesTotal {get{return _salesTotal;} set{_salesTotal = value;}}
				public BusinessMoney TaxTotal {get{return _taxTotal;} set{_taxTotal = value;}}
				public BusinessMoney TenderReceived {get{return _tenderReceived;} set{_tenderReceived = value;}}
				public EntityCollection TenderReceivedDetail {get{return _tenderReceivedDetail;} set{_tenderReceivedDetail = value;}}
				public BusinessMoney TenderChange {get{return _tenderChange;} set{_tenderChange = value;}}
				public BusinessMoney TenderOverShort {get{return _tenderOverShort;} set{_tenderOverShort = value;}}
				public EntityCollection TenderOverShortDetail {get{return _tenderOverShortDetail;} set{_tenderOverShortDetail = value;}}
				public BusinessMoney Discounts {get{return _discounts;} set{_discounts = value;}}
				public BusinessMoney Cogs {get{return _cogs;} set{_cogs = value;}}
				public EntityCollection CogsDetail {get{return _cogsDetail;} set{_cogsDetail = value;}}
				public BusinessMoney ReturnsTotal {get{return _returnsTotal;} set{_returnsTotal = value;}}
				public BusinessMoney PaidOnAccount {get{return _paidOnAccount;} set{_paidOnAccount = value;}}
				public BusinessMoney PaidToAccount {get{return _paidToAccount;} set{_paidToAccount = value;}}
				public BusinessMoney LayAwayPaid {get{return _layAwayPaid;} set {_layAwayPaid = value;}}
				public BusinessMoney LayAwayClosed {get{return _layAwayClosed;} set {_layAwayClosed = value;}}
				public BusinessMoney ShippingPaid {get{return _shippingPaid;} set{_shippingPaid = value;}}
				public BusinessMoney TenderPaidOut {get{return _tenderPaidOut;} set{_tenderPaidOut = value;}}
				public BusinessMoney TenderDropped {get{return _tenderDropped;} set{_tenderDropped = value;}}
				public BusinessMoney SurchargeDebit {get{return _surchargeDebit;} set{_surchargeDebit = value;}}
				public BusinessMoney SurchargeCashBack {get{return _surchargeCashBack;} set{_surchargeCashBack = value;}}
				public BusinessMoney VoidTotal {get{return _voidTotal;} set{_voidTotal = value;}}
				public int VoidCount {get{return _voidCount;} set{_voidCount = value;}}
				public int NoSaleCount {get{return _noSaleCount;} set{_noSaleCount = value;}}
				public int AbortedTransactionCount {get{return _abortedTransactionCount;} set{_abortedTransactionCount = value;}}
				public int CustomerCount {get{return _customerCount;} set{_customerCount = value;}}
				public ProcessStatus Processed {get{return _processed;} set{_processed = value;}}
				public BusinessDateTime ProcessDate {get{return _processDate;} set{_processDate = value;}}

				public TransactionBatch() : base()
				{
						// Undefined equals the field's default, so a new batch is neither Open nor
						// Close until a caller sets its status.
						_status = BatchStatus.Undefined;
				}
		}
}
