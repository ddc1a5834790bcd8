using System;
using System.Windows.Forms;
//
using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
//
namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	/// Provides a concrete implementation of the ApplicationConnector, which
	/// is adapted for use with RMS
	/// </summary>
	public class RMS12AppConnector : ApplicationConnector
	{	
		#region Constants
		
        /// <summary> name of this application connector </summary>
		public const string RMS12ConnectorName = "RMS12_Connector";

        /// <summary> name of the MS POS application connector </summary>
		public const string MSPOSConnectorName = "MSPOS_Connector";

        /// <summary> filename of the table definition xml for the RMS 1.2 connector </summary>
		public const string RMS12TableLibraryFilename = "RMS12TableDef.xml";
        
        /// <summary> filename of the entity map xml for the RMS 1.2 connector </summary>
		public const string RMS12EntityMapFilename = "RMS12EntityMap.xml";

        /// <summary> filename of the stored procedure xml for the RMS 1.2 connector </summary>
		public const string RMS12ProcLibraryFilename = "RMS12StoredProcs.xml";

        /// <summary> filename of the table definition xml for the MS POS connector </summary>
		public const string MSPOSTableLibraryFilename = "MSPOSTableDef.xml";
        
        /// <summary> filename of the entity map xml for the MS POS connector </summary>
		public const string MSPOSEntityMapFilename = "MSPOSEntityMap.xml";

        /// <summary> filename of the stored procedure xml for the MS POS connector </summary>
		public const string MSPOSProcLibraryFilename = "MSPOSStoredProcs.xml";
		#endregion
		
		#region ApplicationConnector Overrides

		/// <summary>
		/// MapperComponent - Returns the proper mapper component for this Connector
		/// and Module
		/// </summary>
		/// <returns></returns>
		public override GARLAVEX.Platform.MapperComponent MapperComponent()
		{
			// This makes a new mapper component on every call; nothing is cached.
			return new MapperComponent();
		}
        

		/// <summary>
		/// Returns the name of the table library file that should be used
		/// with this connector
		/// </summary>
		/// <returns></returns>
		public override string GetTableLibaryFilename()
		{
			// Any name other than MSPOS, including an unknown one, gets the RMS12 file.
			if (AppConnectorName == MSPOSConnectorName)
			{
				return MSPOSTableLibraryFilename;
			}
			return RMS12TableLibraryFilename;
		}

		
		/// <summary>
		/// Returns the name of the entity library file that should be used
		/// with this connector
		/// </summary>
		/// <returns></returns>
		public override string GetEntityMapFilename()
		{
			if (AppConnectorName == MSPOSConnectorName)
			{
				return MSPOSEntityMapFilename;
			}
			return RMS12EntityMapFilename;
		}
		
		/// <summary>
		/// Returns the name of the lib file that should be used
		/// with the connector
		/// </summary>
		/// <returns></returns>
		public override string GetProcLibraryFilename()
		{
			if (AppConnectorName == MSPOSConnectorName)
			{
				return MSPOSProcLibraryFilename;
			}
			return RMS12ProcLibraryFilename;
		}
		

		/// <summary>
		/// EntityMapperFactory - returns a class of type DBEntityMapper,
		/// in the RMS12 version mapping of some fields is needed.
		/// </summary>
		/// <param name="entityType">the entity class we want to map</param>
		/// <returns></returns>
		public override DBEntityMapper EntityMapperFactory(Type entityType)
		{
			DBEntityMapper entityMapper;

			// Matching uses the short type name only, so types in different namespaces that share
			// a name get the same mapper.
			switch (entityType.Name)
			{
				case "Customer":
					entityMapper = new CustomerMapper();
					break;
				case "CustomerRuleAssoc":
					entityMapper = new CustomerRuleAssocMapper();
					break;
				case "Product":
					entityMapper = new ProductMapper();
					break;
				case "Category":
					entityMapper = new CategoryMapper();
					break;
				case "ProductSupplier":
					entityMapper = new ProductSupplierMapper();
					break;
				case "Club":
					entityMapper = new ClubMapper();
					break;
				case "ClubMembership":
					entityMapper = new ClubMembershipMapper();
					break;
				case "GroupMembership":
					entityMapper = new GroupMembershipMapper();
					break;
				case "EventRSVP":
					entityMapper = new EventRSVPMapper();
					break;
				case "SalesOrder":
					entityMapper = new SalesOrderMapper();
					break;
				case "Location":
					entityMapper = new LocationMapper();
					break;
				case "PurchaseOrder":
					entityMapper = new PurchaseOrderMapper();
					break;
				case "DiscountRule":
					entityMapper = new DiscountRuleMapper();
					break;
				case "PurchaseOrderLine":
					entityMapper = new PurchaseOrderLineMapper();
					break;
				case "PhysicalInventory":
					entityMapper = new PhysicalInventoryMapper();
					break;
				case "PhysicalInventoryEntry":
					entityMapper = new PhysicalInventoryEntryMapper();
					break;
				case "TransactionBatch":
					entityMapper = new TransactionBatchMapper();
					break;
				case "Transaction":
					entityMapper = new TransactionMapper();
					break;
				case "TaxAccountMap":
					entityMapper = new TaxAccountMapMapper();
					break;
				case "TenderAccountMap":
					entityMapper = new TenderAccountMapMapper();
					break;
				case "ItemAccountMap":
					entityMapper = new ItemAccountMapMapper();
					break;
				case "BrokerProfile":
				case "ProfileEntry":
				case "DeliveryReceiver":
				case "PartySummary":
					// These entity types deliberately get no mapper, so callers must handle null.
					entityMapper = null;
					break;
				default:
					// Any type not listed falls back to the generic mapper built from its type.
					entityMapper = new DBEntityMapper(entityType);
					break;
			}

			return entityMapper;
		}
		#endregion

		#region ApplicationConnector Properties

		/// <summary> Overriding base class implementation </summary>
		/// <remarks>This is used for sharing impersonation between all connections for a specific App Connector</remarks>
		public override ImpersonationContext ImpersonationContext
		{
			get
			{
				// The logon screen shows only once; after a successful logon, the context is
				// cached and shared by every connection on this connector.
				if (_impersonationContext == null && this.InteractiveLogon)
				{
					// MS POS connector will need to share the logon context for the loaded app connector
					if (AppConnectorName == MSPOSConnectorName)
					{
						// Only the MSPOS connector asks for a logon; the RMS12 connector returns
						// null here.
						LogonScreen logonScreen = new LogonScreen();
                    
						DialogResult result = logonScreen.ShowDialog();
					
						// Only Yes counts as success; any other result leaves the context null and
						// turns off connection retry.
						if (result == DialogResult.Yes)
						{
							_impersonationContext = logonScreen.ImpersonationContext;
							RetryConnection = true;
						}
						else
						{
							// The context stays null, so the next read while InteractiveLogon is
							// on shows the logon screen again.
							_impersonationContext = null;
							RetryConnection = false;
						}
					}
				}
                
				return _impersonationContext;
			}
		}

		#endregion
	}
}
