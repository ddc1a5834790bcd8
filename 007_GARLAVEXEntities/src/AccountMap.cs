/*
 * Describes one account mapping: which fixed account it is, its type, name, level, default code
 * and name, and the store account id it maps to. The properties store values with no checks, so
 * any integer cast to AcctId or AcctType is kept as is.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
		public class AccountMap : Entity
		{
				/// <summary>
				/// These values must be kept in synch with the list of entities in SbaAccountMap.sp_GetSuggestedAccountMap
				/// </summary>
				public enum AcctId 
				{
						/// <summary>
						/// The distinct ids run 1 through 19 with no gaps and no zero member, so
						/// the default value of an AcctId field names no account.
						/// </summary>
						AcctIdCOGS					= 1,
						AcctIdInventory				= 2,
						AcctIdTaxCollected			= 3,
						AcctIdTenderDropped			= 4,
						AcctIdTenderPaidOut			= 5,
						AcctIdSales					= 6,
						AcctIdTenderReceived		= 7,
						AcctIdTenderOverShort		= 8,
						AcctIdTenderRoundingError	= 9,
						AcctIdSurchargeDebit		= 10,
						AcctIdSurchargeCashBack		= 11,
						AcctIdShipping				= 12,
						AcctIdSalesTaxPaid			= 13,
						AcctIdShippingIncome					= 14,
						AcctIdLayaway								= 15,
						AcctIdCustomerDeposit					= 16,
						AcctIdCustomerAccount					= 17,
						AcctIdCommissionAccount				= 18,
						AcctIdCommissionExpense				= 19,
						/// <summary>
						/// From here down, each name reuses an earlier value instead of adding a
						/// new one. For example, AcctIdDiscounts is 2 and compares equal to
						/// AcctIdInventory, a switch cannot hold case labels for both, and turning
						/// 2 back into a name may give either one.
						/// </summary>
						AcctIdDiscounts						= AcctIdInventory,
						AcctIdVoids							= AcctIdCOGS,
						AcctIdTips							= AcctIdSurchargeDebit,
						AcctIdRefNumDiscrepancy				= AcctIdSurchargeCashBack,
						AcctIdPayout						= AcctIdShipping,
						AcctIdPayrollCredit					= AcctIdSalesTaxPaid,
						AcctIdMyTender1						= AcctIdTenderPaidOut,
						AcctIdMyTender2						= AcctIdTenderRoundingError,
						AcctIdMyPayment1					= AcctIdShippingIncome,
						AcctIdStockPurchases				= AcctIdCustomerAccount,
						AcctIdStockSales					= AcctIdCustomerDeposit,
						AcctIdStockAdjustments				= AcctIdLayaway,
						AcctIdStockTransfersDifference		= AcctIdCommissionAccount,
						AcctIdStockInventoryShrink			= AcctIdCommissionExpense,
						/// <summary>
						/// This is one above the highest distinct value, 19, so a check such as id
						/// &lt; AcctIdMax covers 1 through 19; a new distinct id of 20 or more
						/// would fall outside it.
						/// </summary>
						AcctIdMax				= 20,
				}

				public enum AcctType 
				{
						AcctTypeSimple			= 0,
						AcctTypeItem			= 1,
						AcctTypeTender			= 2,
						AcctTypeTax				= 3
				}
				
				/// <summary>
				/// An unset _posAcctType is 0, which is AcctTypeSimple, while an unset _posAcctId
				/// is 0, which is no named account.
				/// </summary>
				private AcctId					_posAcctId;
				private AcctType				_posAcctType;
				private BusinessString			_posAcctName;
				private int						_level;
				private BusinessString			_defaultAcctCode;
				private BusinessString			_defaultAcctName;
				private BusinessId				_sbaAcctId;

				public AcctId PosAcctId					{get{return _posAcctId;} set {_posAcctId = value;}}
				public AcctType PosAcctType				{get{return _posAcctType;} set {_posAcctType = value;}}
				public BusinessString PosAcctName		{get{return _posAcctName;} set {_posAcctName = value;}}
				public int Level						{get{return _level;} set {_level = value;}}
				public BusinessString DefaultAcctCode	{get{return _defaultAcctCode;} set {_defaultAcctCode = value;}}
				public BusinessString DefaultAcctName	{get{return _defaultAcctName;} set {_defaultAcctName = value;}}
		
				/// <summary>
				/// This is a local store identifier for the account
				/// </summary>
				public BusinessId SbaAcctId				{get{return _sbaAcctId;} set {_sbaAcctId = value;}}
		}
}
