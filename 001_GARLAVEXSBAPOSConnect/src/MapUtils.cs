/*
 * Manages the records that link point-of-sale account ids to accounting accounts, reading and
 * writing them as entities built by BusinessRegistry.Factory. Item, tender, tax and simple maps
 * are created with an SBA account id of 0, which the lookups treat as "not mapped". A freshly
 * created map therefore never satisfies a lookup until its SBA id is set elsewhere. Lookups start
 * from the most specific key and widen it by zeroing parts, returning null when no mapped record
 * turns up. InstallDatabaseLookups seeds any missing base AccountMap rows and typed maps,
 * ResetAllAccountMaps deletes every typed map and rebuilds one default per base row, and
 * DeleteAllSupplierMaps clears the vendor link on each supplier.
 */
using System.Collections;

using GARLAVEX.Entities;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Holds only static helpers; the instance constructor does nothing, so no state is kept
	/// between calls.
	/// </summary>
	public class MapUtils
	{
		public MapUtils()
		{
		}

        #region ItemAccountMaps
        /// <summary>
        /// Creates and immediately saves an item map keyed by a POS account id plus an optional
        /// department and category. acctId.Value is cast to the AcctId enum without a range check.
        /// </summary>
        internal static ItemAccountMap CreateItemAccountMap(BusinessId acctId, BusinessId departmentId, BusinessId categoryId)
        {
            ItemAccountMap retVal = BusinessRegistry.Factory.CreateItemAccountMap();
            retVal.PosAcctId = (AccountMap.AcctId)acctId.Value;
            retVal.DepartmentId = departmentId;
            retVal.CategoryId = categoryId;
			// An SBA account id of 0 marks the map as unmapped, and GetItemAccountMap passes over
			// such records and finally returns null for them.
			retVal.SbaAcctId = new BusinessId(0);
            // The record is saved before returning, so callers receive a stored record.
            retVal.Save();
            return retVal;
        }

		/// <summary>
		/// Finds the most specific item map that has a nonzero SBA account, widening the search in
		/// two steps: first the category becomes 0, then the department. For example, department 5,
		/// category 12 and item 300 are tried as (5,12,300), then (5,0,300), then (0,0,300); itemId
		/// is never widened. It returns null if nothing matched or the last record found is still
		/// unmapped.
		/// </summary>
		internal static ItemAccountMap GetItemAccountMap(AccountMap.AcctId acctId, BusinessId departmentId, BusinessId categoryId, BusinessId itemId)
		{
			// The query takes a BusinessId, so the enum is converted through its integer value.
			BusinessId posAcctId = new BusinessId((int)acctId);

			ItemAccountMap retVal = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(posAcctId, departmentId, categoryId, itemId);
			// A retry happens when no record matched a nonzero category, or when the record found
			// is unmapped (SBA account 0). A null or zero category with no match goes straight to
			// the department step.
			if (   (retVal == null && categoryId != null && categoryId.Value != 0) 
				|| (retVal != null && retVal.SbaAcctId.Value == 0))
			{
				// The parameter is overwritten so that the department retry below keeps the
				// widened category.
				categoryId = new BusinessId(0);
				retVal = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(posAcctId, departmentId, categoryId, itemId);
			}
			// Same rule for the department. After this step both department and category may be 0,
			// which is the widest key this method tries.
			if (   (retVal == null && departmentId != null && departmentId.Value != 0) 
				|| (retVal != null && retVal.SbaAcctId.Value == 0))
			{
				departmentId = new BusinessId(0);
				retVal = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(posAcctId, departmentId, categoryId, itemId);
			}
			// An unmapped record found at the widest level is reported as no mapping, so callers
			// only ever see null or a record with a usable SBA account.
			if (retVal != null && retVal.SbaAcctId.Value == 0)
			{
				retVal = null;
			}
			return retVal;
		}
		#endregion

		#region TenderAccountMaps
		/// <summary>
		/// Creates and saves a tender map with SBA account 0, the unmapped state that
		/// GetTenderAccountMap filters out. tenderId may be null, as ResetAllAccountMaps passes.
		/// </summary>
		internal static TenderAccountMap CreateTenderAccountMap(BusinessId acctId, BusinessId tenderId)
		{
			TenderAccountMap retVal = BusinessRegistry.Factory.CreateTenderAccountMap();
			retVal.PosAcctId = (AccountMap.AcctId)acctId.Value;
			retVal.TenderId = tenderId;
			retVal.SbaAcctId = new BusinessId(0);
			retVal.Save();
			return retVal;
		}

		/// <summary>
		/// Looks up a tender map for the POS account and tender, falling back once to tender 0 when
		/// the specific tender has no record or is unmapped. For example, tender 7 is tried first;
		/// if it is absent or has SBA account 0, tender 0 is tried, and an unmapped result there
		/// yields null.
		/// </summary>
		internal static TenderAccountMap GetTenderAccountMap(AccountMap.AcctId acctId, BusinessId tenderId)
		{
			BusinessId posAcctId = new BusinessId((int)acctId);

			// The first attempt uses the exact tender id; the retry below replaces it with 0.
			TenderAccountMap retVal = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(posAcctId, tenderId);
			if (   (retVal == null && tenderId != null && tenderId.Value != 0) 
				|| (retVal != null && retVal.SbaAcctId.Value == 0))
			{
				tenderId = new BusinessId(0);
				retVal = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(posAcctId, tenderId);
			}
			if (retVal != null && retVal.SbaAcctId.Value == 0)
			{
				retVal = null;
			}
			return retVal;
		}
		#endregion

		#region TaxAccountMaps
		/// <summary>
		/// Creates and saves a tax map; like the other creators, it starts with SBA account 0.
		/// </summary>
		internal static TaxAccountMap CreateTaxAccountMap(BusinessId acctId, BusinessId taxId)
		{
			TaxAccountMap retVal = BusinessRegistry.Factory.CreateTaxAccountMap();
			retVal.PosAcctId = (AccountMap.AcctId)acctId.Value;
			retVal.TaxId = taxId;
			retVal.SbaAcctId = new BusinessId(0);
			retVal.Save();
			return retVal;
		}

		/// <summary>
		/// Looks up a tax map for the POS account and tax, falling back once to tax 0. Unlike the
		/// item and tender lookups, the unmapped test here reads SbaTaxCodeId rather than
		/// SbaAcctId, so a tax map counts as usable only when its tax code id is nonzero.
		/// </summary>
		internal static TaxAccountMap GetTaxAccountMap(AccountMap.AcctId acctId, BusinessId taxId)
		{
			BusinessId posAcctId = new BusinessId((int)acctId);

			TaxAccountMap retVal = BusinessRegistry.Factory.CreateTaxAccountMap().Query.GetAccountMap(posAcctId, taxId);
			if (   (retVal == null && taxId != null && taxId.Value != 0) 
				|| (retVal != null && retVal.SbaTaxCodeId.Value == 0))
			{
				taxId = new BusinessId(0);
				retVal = BusinessRegistry.Factory.CreateTaxAccountMap().Query.GetAccountMap(posAcctId, taxId);
			}
			if (retVal != null && retVal.SbaTaxCodeId.Value == 0)
			{
				retVal = null;
			}
			return retVal;
		}
		#endregion

		#region SimpleAccountMaps
		/// <summary>
		/// Simple maps are keyed by POS account id alone. This file has no lookup helper for them,
		/// only this creator, which saves with SBA account 0.
		/// </summary>
		internal static SimpleAccountMap CreateSimpleAccountMap(BusinessId acctId)
		{
			SimpleAccountMap retVal = BusinessRegistry.Factory.CreateSimpleAccountMap();
			retVal.PosAcctId = (AccountMap.AcctId)acctId.Value;
			retVal.SbaAcctId = new BusinessId(0);
			retVal.Save();
			return retVal;
		}
		#endregion

		#region SBAAccountMaps
		/// <summary>
		/// Loads the base AccountMap whose PosAcctId property equals the enum's integer value.
		/// </summary>
		internal static AccountMap GetAccountMap(AccountMap.AcctId acctId)
		{
			AccountMap retVal = BusinessRegistry.Factory.CreateAccountMap();
			// The boolean from LoadByExternalId is not checked, so the object is returned whether
			// or not a record matched.
			retVal.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)acctId);
			return retVal;
		}

		/// <summary>
		/// Decides whether an accounting account may be offered as a mapping target: it must not be
		/// of type Employer, TrackingMemoChecksToPrint or TrackingMemoDepositsPending, and it must
		/// be both Active and IsValid.
		/// </summary>
		internal static bool IsSBAAccountUseable(Microsoft.BusinessSolutions.SmallBusinessAccounting.IFinancialAccount finAccount)
		{
			return (finAccount.FinancialAccountType != Microsoft.BusinessSolutions.SmallBusinessAccounting.FinancialAccountType.Employer
				 && finAccount.FinancialAccountType != Microsoft.BusinessSolutions.SmallBusinessAccounting.FinancialAccountType.TrackingMemoChecksToPrint
				 && finAccount.FinancialAccountType != Microsoft.BusinessSolutions.SmallBusinessAccounting.FinancialAccountType.TrackingMemoDepositsPending
				 && finAccount.Active
				 && finAccount.IsValid);
		}
		#endregion

		/// <summary>
		/// Clears the vendor link on every supplier by setting SbaVendorId to 0 and saving each
		/// one; the suppliers themselves are kept. An empty supplier list does nothing.
		/// </summary>
		internal static void DeleteAllSupplierMaps()
		{
			ArrayList suppliers = BusinessRegistry.Factory.CreateSupplier().GetAll();
			// One BusinessId instance is shared by all suppliers, since it only carries the value
			// 0.
			BusinessId invalidVendorId = new BusinessId(0);
			foreach (Supplier one in suppliers)
			{
				one.SbaVendorId = invalidVendorId;
				one.Save();
			}
		}

		/// <summary>
		/// Rebuilds all typed maps from scratch. Every item, tender, tax and simple map is deleted
		/// first, so any SBA account assignments in them are lost. Each base AccountMap then gets
		/// its Level set to 0 and one default typed map matching its PosAcctType.
		/// </summary>
		internal static void ResetAllAccountMaps()
		{
			ArrayList itemMaps = BusinessRegistry.Factory.CreateItemAccountMap().GetAll();
			foreach (ItemAccountMap one in itemMaps)
			{
				one.Delete();
			}
			ArrayList tenderMaps = BusinessRegistry.Factory.CreateTenderAccountMap().GetAll();
			foreach (TenderAccountMap one in tenderMaps)
			{
				one.Delete();
			}
			ArrayList taxMaps = BusinessRegistry.Factory.CreateTaxAccountMap().GetAll();
			foreach (TaxAccountMap one in taxMaps)
			{
				one.Delete();
			}
			ArrayList simpleMaps = BusinessRegistry.Factory.CreateSimpleAccountMap().GetAll();
			foreach (SimpleAccountMap one in simpleMaps)
			{
				one.Delete();
			}
			// Base AccountMap rows are kept and only reset, and they decide which default maps are
			// recreated below.
			ArrayList accountMaps = BusinessRegistry.Factory.CreateAccountMap().GetAll();
			foreach (AccountMap one in accountMaps)
			{
				// Level is reset and saved before the default typed map for this row is created.
				one.Level = 0;
				one.Save();
				// The default maps carry null department, category, tender and tax keys and SBA
				// account 0, so after a reset every lookup returns null until accounts are
				// assigned again. A PosAcctType outside these four cases gets no typed map.
				switch (one.PosAcctType)
				{
					case AccountMap.AcctType.AcctTypeItem:
						// The enum id is wrapped back into a BusinessId because the Create helpers
						// take a BusinessId and cast its value back to the enum.
						CreateItemAccountMap(new BusinessId((int)one.PosAcctId), null, null);
						break;
					case AccountMap.AcctType.AcctTypeTender:
						CreateTenderAccountMap(new BusinessId((int)one.PosAcctId), null);
						break;
					case AccountMap.AcctType.AcctTypeTax:
						CreateTaxAccountMap(new BusinessId((int)one.PosAcctId), null);
						break;
					case AccountMap.AcctType.AcctTypeSimple:
						CreateSimpleAccountMap(new BusinessId((int)one.PosAcctId));
						break;
				}
			}
		}

		/// <summary>
		/// Seeds the database without duplicating records. For each known POS account id it checks
		/// by external id whether a base AccountMap exists and creates one only when missing, with
		/// a display name, type, level 0 and a default account code and name. It then adds typed
		/// maps for the same ids in the same way, and running it again leaves existing records
		/// untouched.
		/// </summary>
		public static void InstallDatabaseLookups()
		{
			// dbmap is reused for every check; after a miss it is replaced by a new object, which
			// then serves as the loader for the next id.
			AccountMap dbmap = BusinessRegistry.Factory.CreateAccountMap();
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCOGS))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdCOGS;
				dbmap.PosAcctName = new BusinessString("COGS");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeItem;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("5015");
				dbmap.DefaultAcctName = new BusinessString("Purchases");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdInventory))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdInventory;
				dbmap.PosAcctName = new BusinessString("Inventory");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeItem;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("1251");
				dbmap.DefaultAcctName = new BusinessString("Inventory - POS");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTaxCollected))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdTaxCollected;
				dbmap.PosAcctName = new BusinessString("Tax Collected");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeTax;
				dbmap.Level = 0;
				// Tax Collected is seeded with an empty default code and name, unlike the other
				// base rows.
				dbmap.DefaultAcctCode = new BusinessString("");
				dbmap.DefaultAcctName = new BusinessString("");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderPaidOut))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdTenderPaidOut;
				dbmap.PosAcctName = new BusinessString("Tender Paid Out");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeTender;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("8190");
				dbmap.DefaultAcctName = new BusinessString("Miscellaneous Expense");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSales))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdSales;
				dbmap.PosAcctName = new BusinessString("Sales");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeItem;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("4020");
				dbmap.DefaultAcctName = new BusinessString("Sales");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderReceived))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdTenderReceived;
				dbmap.PosAcctName = new BusinessString("Tender Received");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeTender;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("1005");
				dbmap.DefaultAcctName = new BusinessString("Undeposited Funds");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderOverShort))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdTenderOverShort;
				dbmap.PosAcctName = new BusinessString("Tender Over/Short");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeTender;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("4030");
				dbmap.DefaultAcctName = new BusinessString("Cash Over/Short");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderRoundingError))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdTenderRoundingError;
				dbmap.PosAcctName = new BusinessString("Tender Rounding");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeTender;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("4030");
				dbmap.DefaultAcctName = new BusinessString("Cash Over/Short");
				dbmap.Save();
			}
            if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSurchargeDebit))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdSurchargeDebit;
				dbmap.PosAcctName = new BusinessString("Debit Surcharge");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("8050");
				dbmap.DefaultAcctName = new BusinessString("Miscellaneous Income");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSurchargeCashBack))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdSurchargeCashBack;
				dbmap.PosAcctName = new BusinessString("Cash Back Surcharge");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("8050");
				dbmap.DefaultAcctName = new BusinessString("Miscellaneous Income");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdShipping))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdShipping;
				dbmap.PosAcctName = new BusinessString("Shipping Costs");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("5015");
				dbmap.DefaultAcctName = new BusinessString("Purchases");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSalesTaxPaid))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdSalesTaxPaid;
				dbmap.PosAcctName = new BusinessString("Sales Tax Paid");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("5015");
				dbmap.DefaultAcctName = new BusinessString("Purchases");
				dbmap.Save();
			}
			if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdShippingIncome))
			{
				dbmap = BusinessRegistry.Factory.CreateAccountMap();
				dbmap.PosAcctId = AccountMap.AcctId.AcctIdShippingIncome;
				dbmap.PosAcctName = new BusinessString("Shipping Income");
				dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
				dbmap.Level = 0;
				dbmap.DefaultAcctCode = new BusinessString("4020");
				dbmap.DefaultAcctName = new BusinessString("Sales");
				dbmap.Save();
			}

            // The next five ids are seeded only when Utils.PointOfSaleTarget() returns exactly
            // "MSRMS12"; other targets get none of these base rows or their simple maps.
            if (Utils.PointOfSaleTarget() == "MSRMS12")
			{
				if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCustomerAccount))
				{
					dbmap = BusinessRegistry.Factory.CreateAccountMap();
					dbmap.PosAcctId = AccountMap.AcctId.AcctIdCustomerAccount;
					dbmap.PosAcctName = new BusinessString("Customer Accounts");
					dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
					dbmap.Level = 0;
					dbmap.DefaultAcctCode = new BusinessString("1260");
					dbmap.DefaultAcctName = new BusinessString("Customer Accounts - POS");
					dbmap.Save();
				}
				if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCustomerDeposit))
				{
					dbmap = BusinessRegistry.Factory.CreateAccountMap();
					dbmap.PosAcctId = AccountMap.AcctId.AcctIdCustomerDeposit;
					dbmap.PosAcctName = new BusinessString("Customer Deposits");
					dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
					dbmap.Level = 0;
					dbmap.DefaultAcctCode = new BusinessString("2320");
					dbmap.DefaultAcctName = new BusinessString("Customer Deposits");
					dbmap.Save();
				}
				if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdLayaway))
				{
					dbmap = BusinessRegistry.Factory.CreateAccountMap();
					dbmap.PosAcctId = AccountMap.AcctId.AcctIdLayaway;
					dbmap.PosAcctName = new BusinessString("Layaway");
					dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
					dbmap.Level = 0;
					dbmap.DefaultAcctCode = new BusinessString("2340");
					dbmap.DefaultAcctName = new BusinessString("Layaways");
					dbmap.Save();
				}
				if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCommissionAccount))
				{
					dbmap = BusinessRegistry.Factory.CreateAccountMap();
					dbmap.PosAcctId = AccountMap.AcctId.AcctIdCommissionAccount;
					dbmap.PosAcctName = new BusinessString("Commission Liability Account");
					dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
					dbmap.Level = 0;
					dbmap.DefaultAcctCode = new BusinessString("2260");
					dbmap.DefaultAcctName = new BusinessString("Commissions");
					dbmap.Save();
				}
				if (!dbmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCommissionExpense))
				{
					dbmap = BusinessRegistry.Factory.CreateAccountMap();
					dbmap.PosAcctId = AccountMap.AcctId.AcctIdCommissionExpense;
					dbmap.PosAcctName = new BusinessString("Commission Expense");
					dbmap.PosAcctType = AccountMap.AcctType.AcctTypeSimple;
					dbmap.Level = 0;
					dbmap.DefaultAcctCode = new BusinessString("7115");
					dbmap.DefaultAcctName = new BusinessString("P/R Expenses - Commissions");
					dbmap.Save();
				}
			}

			// Typed maps are seeded for the same ids, grouped by kind, starting with COGS,
			// Inventory and Sales as item maps. These set only PosAcctId and leave the other
			// fields at the entity's defaults, unlike the Create helpers, which set SBA account 0
			// explicitly.
			ItemAccountMap itemap = BusinessRegistry.Factory.CreateItemAccountMap();
			if (!itemap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCOGS))
			{
				itemap = BusinessRegistry.Factory.CreateItemAccountMap();
				itemap.PosAcctId = AccountMap.AcctId.AcctIdCOGS;
				itemap.Save();
			}
			if (!itemap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdInventory))
			{
				itemap = BusinessRegistry.Factory.CreateItemAccountMap();
				itemap.PosAcctId = AccountMap.AcctId.AcctIdInventory;
				itemap.Save();
			}
			if (!itemap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSales))
			{
				itemap = BusinessRegistry.Factory.CreateItemAccountMap();
				itemap.PosAcctId = AccountMap.AcctId.AcctIdSales;
				itemap.Save();
			}

			// The four tender ids get tender maps, each created only if a load by its id fails.
			TenderAccountMap tenmap = BusinessRegistry.Factory.CreateTenderAccountMap();
			if (!tenmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderPaidOut))
			{
				tenmap = BusinessRegistry.Factory.CreateTenderAccountMap();
				tenmap.PosAcctId = AccountMap.AcctId.AcctIdTenderPaidOut;
				tenmap.Save();
			}
			if (!tenmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderReceived))
			{
				tenmap = BusinessRegistry.Factory.CreateTenderAccountMap();
				tenmap.PosAcctId = AccountMap.AcctId.AcctIdTenderReceived;
				tenmap.Save();
			}
			if (!tenmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderOverShort))
			{
				tenmap = BusinessRegistry.Factory.CreateTenderAccountMap();
				tenmap.PosAcctId = AccountMap.AcctId.AcctIdTenderOverShort;
				tenmap.Save();
			}
			if (!tenmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTenderRoundingError))
			{
				tenmap = BusinessRegistry.Factory.CreateTenderAccountMap();
				tenmap.PosAcctId = AccountMap.AcctId.AcctIdTenderRoundingError;
				tenmap.Save();
			}

			// Tax Collected is the only tax map seeded.
			TaxAccountMap taxmap = BusinessRegistry.Factory.CreateTaxAccountMap();
			if (!taxmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdTaxCollected))
			{
				taxmap = BusinessRegistry.Factory.CreateTaxAccountMap();
				taxmap.PosAcctId = AccountMap.AcctId.AcctIdTaxCollected;
				taxmap.Save();
			}

            // Simple maps are seeded for the surcharge, shipping, sales-tax-paid and
            // shipping-income ids.
            SimpleAccountMap simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
            if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSurchargeDebit))
            {
                simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
                simmap.PosAcctId = AccountMap.AcctId.AcctIdSurchargeDebit;
                simmap.Save();
            }
            if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSurchargeCashBack))
            {
                simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
                simmap.PosAcctId = AccountMap.AcctId.AcctIdSurchargeCashBack;
                simmap.Save();
            }
            if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdShipping))
            {
                simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
                simmap.PosAcctId = AccountMap.AcctId.AcctIdShipping;
                simmap.Save();
            }
            if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdSalesTaxPaid))
            {
                simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
                simmap.PosAcctId = AccountMap.AcctId.AcctIdSalesTaxPaid;
                simmap.Save();
            }
            if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdShippingIncome))
            {
                simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
                simmap.PosAcctId = AccountMap.AcctId.AcctIdShippingIncome;
                simmap.Save();
            }
            // Uses the same target check as the base rows, so the conditional base rows and their
            // simple maps appear together. The order differs from the base rows, which has no
            // effect because each id is checked on its own.
            if (Utils.PointOfSaleTarget() == "MSRMS12")
            {
                if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdLayaway))
				{
					simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
					simmap.PosAcctId = AccountMap.AcctId.AcctIdLayaway;
					simmap.Save();
				}
				if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCustomerDeposit))
				{
					simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
					simmap.PosAcctId = AccountMap.AcctId.AcctIdCustomerDeposit;
					simmap.Save();
				}
				if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCustomerAccount))
				{
					simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
					simmap.PosAcctId = AccountMap.AcctId.AcctIdCustomerAccount;
					simmap.Save();
				}
				if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCommissionAccount))
				{
					simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
					simmap.PosAcctId = AccountMap.AcctId.AcctIdCommissionAccount;
					simmap.Save();
				}
				if (!simmap.LoadByExternalId(GARLAVEX.Entities.Properties.PosAcctId.ToString(), (int)AccountMap.AcctId.AcctIdCommissionExpense))
				{
					simmap = BusinessRegistry.Factory.CreateSimpleAccountMap();
					simmap.PosAcctId = AccountMap.AcctId.AcctIdCommissionExpense;
					simmap.Save();
				}
			}
		}
	}
}
