/*
 * Adds a point-of-sale connector to the accounting host as a UI add-in: the host reads the menu
 * definition from GetXMLUIInfo and routes each menu choice to DoAction by ID. The four mapping and
 * batch actions each pass the same sequence of gates in order: logon mode, update check, then
 * CheckDatabaseConsistency. Only after that do they open a form or a wizard.
 * CheckDatabaseConsistency upgrades the database if needed, installs lookup tables and binds the
 * point-of-sale data to one accounting company, remembering success in _databaseChecked. The
 * registration class describes the driver and creates it on request, and HelpSupport opens the
 * compiled help file.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Security.Principal;

using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.ActionSupport;

using GARLAVEX.Platform;
using GARLAVEX.Platform.Entities;
using GARLAVEX.SBA;


namespace GARLAVEX.SBA.POSConnect
{
	public class BrileNexDriver : IUIAddInDriver
	{		
		public string GetXMLUIInfo()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			// If the resource name does not match the embedded manifest name exactly,
			// GetManifestResourceStream returns null and the StreamReader constructor throws.
			StreamReader reader = new StreamReader( assembly.GetManifestResourceStream( "GARLAVEX.SBA.POSConnect.UIAddIn.XML" ) );
			string info = reader.ReadToEnd();
			reader.Close();
			return info;
		}

		/// <summary>
		/// Belongs to this driver instance; each call to LoadUIAddInDriver returns a new driver
		/// whose flag starts false.
		/// </summary>
		bool _databaseChecked = false;

		public void DoAction( string strID, IBaseMasterEntity iBme, ISmallBusinessInstance iSbi, 
									 object formsFactory, IWin32Window owner )
		{
			// Every menu action first offers registration and checks the licence.
			RegistrationHelper.CheckRegistrationStatus();
			// A failed activation stops every action, including help, web pages and the manual
			// update check.
			if( ! ActivationHelper.CheckAndActivate() )
				return;

			// An unrecognised ID matches no case and does nothing.
			switch( strID )
			{
				case "POS_MapAccounts":
				{
					// Interactive logon is switched on only for this exact target string; it is a
					// global setting, so it stays on for later actions.
					if(Utils.PointOfSaleTarget() == "MSPOS10")
					{
						GARLAVEX.Platform.GlobalRegistry.AppConnector.InteractiveLogon = true;
					}

					// A false result stops the action before the database is touched.
					if(!UpdateHelper.CheckUpdates(owner, false))
						return;

					if( ! CheckDatabaseConsistency( iSbi, owner ) )
						return;

					Form configAccounts = new ConfigureAccountsForm( iSbi, false );
					// Show is modeless, so DoAction returns while the form stays open.
					configAccounts.Show();
					break;
				}

				case "POS_MapVendors":
				{
					if(Utils.PointOfSaleTarget() == "MSPOS10")
					{
						GARLAVEX.Platform.GlobalRegistry.AppConnector.InteractiveLogon = true;
					}

					if(!UpdateHelper.CheckUpdates(owner, false))
						return;

					if( ! CheckDatabaseConsistency( iSbi, owner ) )
						return;

					Form configVendors = new ConfigureVendorsForm( iSbi );
					configVendors.Show();
					break;

					
				}

				case "POS_SyncVendors":
				{
					if(Utils.PointOfSaleTarget() == "MSPOS10")
					{
						GARLAVEX.Platform.GlobalRegistry.AppConnector.InteractiveLogon = true;
					}

					if(!UpdateHelper.CheckUpdates(owner, false))
						return;

					if( ! CheckDatabaseConsistency( iSbi, owner ) )
						return;

					Form syncVendors = new SyncVendors( iSbi );
					syncVendors.Show();
					break;
				}

				case "POS_ProcessBatch":
				{
					if(Utils.PointOfSaleTarget() == "MSPOS10")
					{
						GARLAVEX.Platform.GlobalRegistry.AppConnector.InteractiveLogon = true;
					}

					if(!UpdateHelper.CheckUpdates(owner, false))
						return;

					if( ! CheckDatabaseConsistency( iSbi, owner ) )
						return;

					// launch wizard for posting batches
					WizardController controller = new WizardController();
					// All three dialogs share one controller and the same host objects, and they
					// are added in wizard order: batch, purchase order, then status.
					controller.AddDialog( new SelectBatchForm( controller, iSbi, formsFactory, owner ) );
					controller.AddDialog( new SelectPurchaseOrderForm( controller, iSbi, formsFactory, owner ) );
					controller.AddDialog( new ProcessingStatusForm( controller, iSbi, formsFactory, owner ) );
					controller.Start();
					break;
				}

				case "POS_ShowHelpTableOfContents":
				{
					// Control.FromHandle returns null when the owner handle is not a Windows Forms
					// control; that null becomes the help parent.
					HelpSupport.ShowHelp(Control.FromHandle(owner.Handle), @"/About.htm");
					break;
				}

				case "POS_ContactGARLAVEX":
				{
					Process.Start("http://www.pos-connector.example/sba/contact.aspx");
					break;
				}

				case "POS_GARLAVEXProductOffers":
				{
					Process.Start("http://www.pos-connector.example/sba/offers.aspx");
					break;
				}

				case "POS_CheckUpdates":
				{
					// Passes true and ignores the result, because nothing runs after the check.
					UpdateHelper.CheckUpdates(owner, true);
					break;
				}
			}
		}


		bool CheckDatabaseConsistency( ISmallBusinessInstance iSbi, IWin32Window owner )
		{
			if( _databaseChecked )
				return true;
			
			// The flag is set only when every check passes, so a failed or cancelled check is
			// run again by the next action in this session.

			// check the verion info in the DB; if it's below the current assembly version, an upgrade is needed
			ModuleAdmin.UpgradeStatus status = ModuleAdmin.IsDBUpgradeNeeded("SBA_Connector");
			// Only NoAccess and NoDataSettings are handled here; any other status goes straight on
			// to the lookup check.
			switch( status )
			{
				case ModuleAdmin.UpgradeStatus.NoAccess:
				{
					// Without an impersonation context the method fails quietly, with no message.
					if (GlobalRegistry.AppConnector.ImpersonationContext == null)
					{
						// if user is not Admin on the system, do not allow this to happen.
						return false;
					}

					using (GARLAVEX.VSF.Admin.UpgradeDB db = new GARLAVEX.VSF.Admin.UpgradeDB())
					{
						// The five connection settings are captured so that, if the dialog closes
						// without OK, they can be written back and saved; after OK, whatever the
						// dialog left stays in place.
						string originalServer = GlobalRegistry.MachineConfig.DatabaseConfig.Server;
						string originalDatabase = GlobalRegistry.MachineConfig.DatabaseConfig.Database;
						string originalUsername = GlobalRegistry.MachineConfig.DatabaseConfig.Username;
						string originalPassword = GlobalRegistry.MachineConfig.DatabaseConfig.Password;
						bool originalIntegratedSecurity = GlobalRegistry.MachineConfig.DatabaseConfig.IntegratedSecurity;

						if (db.ShowDialog(owner) != DialogResult.OK)
						{
							GlobalRegistry.MachineConfig.DatabaseConfig.Server = originalServer;
							GlobalRegistry.MachineConfig.DatabaseConfig.Database = originalDatabase;
							GlobalRegistry.MachineConfig.DatabaseConfig.Username = originalUsername;
							GlobalRegistry.MachineConfig.DatabaseConfig.Password = originalPassword;
							GlobalRegistry.MachineConfig.DatabaseConfig.IntegratedSecurity = originalIntegratedSecurity;
							GlobalRegistry.MachineConfig.SaveSettings();
							return false;
						}
					}

					// A successful upgrade falls through to the lookup and company checks.
					break;
				}

				case ModuleAdmin.UpgradeStatus.NoDataSettings:
				{
					System.Windows.Forms.MessageBox.Show(owner, "Unable to access POS data.", "GARLAVEX Retail POS Connector", 
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
			}

			// check database lookups (tables and values)
			CheckLookupTables();

			Guid sbaID = Guid.Empty;

			Guid cguid = SbaHelper.GetCompanyGuid(iSbi);
			// Fixed configuration key whose value holds the GUID of the company the point-of-sale
			// data is bound to.
			Guid configCompanyGuid = new Guid("80B9FA9C-E0F5-4fd4-B819-FF23C53BD283");

			ConfigData cd = ConfigData.GetConfig(configCompanyGuid.ToString());

			// if the current company is not set fail
			if (cguid == Guid.Empty)
				return false;

			// check to see if an ID is already set
			if((cd != null) && (cd.Value != null))
				sbaID = new Guid(cd.Value);

            // if ID is not set, then set it to the current company
			if(sbaID == Guid.Empty)
			{
				// First use binds the current company without asking.
				ConfigData.SaveConfig(configCompanyGuid.ToString(), cguid.ToString());
				_databaseChecked = true;
				return true;
			}

			// company are not the same -- give warning describing what the result will be (database reset)
			if (cguid != sbaID)
			{
				// Example: the data is bound to company A and company B is open. Yes rebinds the
				// data to B and clears the supplier and account maps; No returns false and leaves
				// the flag unset, so the next action asks again.
				System.Windows.Forms.DialogResult Response = System.Windows.Forms.MessageBox.Show(
					"The Point of Sale database you are attempting to access is currently mapped to a different Small Business Accounting company. If you continue, all existing account and vendor mappings will be reset.\n\nDo you wish to reset maps and continue?", "Point of Sale Connector", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (Response == DialogResult.No)
					return false;

				ConfigData.SaveConfig(configCompanyGuid.ToString(), cguid.ToString());
				MapUtils.DeleteAllSupplierMaps();
				MapUtils.ResetAllAccountMaps();
			}

			_databaseChecked = true;
			return true;
		}

		void CheckLookupTables()
		{
			// v 3 of store tables installed after refactor
			Guid configStore3Guid = new Guid("A3A8C8EB-E00E-4787-ACAB-F7359977AD26");

			ConfigData cd = ConfigData.GetConfig(configStore3Guid.ToString());
			// Example: a stored "2" triggers the install and stores "3", while "3" or "4" skips
			// it; text that is not numeric makes Convert.ToInt32 throw.
			if( cd == null || cd.Value == null || Convert.ToInt32( cd.Value ) < 3 )
			{
				MapUtils.InstallDatabaseLookups();
				ConfigData.SaveConfig(configStore3Guid.ToString(), "3");
			}
		}
	}

	/// <summary>
	/// Lets the host discover the add-in and then create its driver from the reported identity.
	/// </summary>
	public class BrileNexDriverRegistration : IDriverFactory, IDriverRegistrationFactory
	{
		#region IDriverRegistrationFactory Members

		private const string GuidString = "8459451E-AA31-4a70-B772-6ED242C95EFC";
		private Guid DriverGuid;

		public ICollection GetDriverInfos( ISmallBusinessInstance instance )
		{
			ArrayList driverInfos = new ArrayList();

			// The trailing Guid.Empty and the type's full name let the host create BrileNexDriver
			// through LoadUIAddInDriver.
			IDriverInfo driver1 = new MyDriverInfo( DriverGuid, DriverType.UIAddInDriver, false, 
				"BrileNex", "POS Connector", "Process Microsoft POS Batches",
				Guid.Empty, typeof(BrileNexDriver).FullName );

			driverInfos.Add( driver1 );
			return driverInfos;
		}

		#endregion

		#region IDriverFactory Members

		public IUIAddInDriver LoadUIAddInDriver( Guid driverGuid )
		{
			// Any other GUID returns null, meaning this factory does not supply that driver.
			if( driverGuid.CompareTo( DriverGuid ) == 0 )
			{
				return new BrileNexDriver();
			}
			return null;
		}

		/// <summary>
		/// This factory does not provide banking, payment or SDK drivers; each of these loaders
		/// returns null.
		/// </summary>
		public ISmallBusinessApplicationOnlineBanking LoadOnlineBankingDriver( Guid driverGuid )
		{
			return null;
		}

		public IPaymentMethodDriver LoadPaymentMethodDriver( Guid driverGuid, IDocument ownerDocument )
		{
			return null;
		}

		public ISdkAddInDriver LoadSdkAddInDriver( Guid driverGuid, IBaseMasterEntity ownerEntity )
		{
			return null;
		}

		#endregion
	}


	public class HelpSupport
	{
		public HelpSupport()
		{
		}

		internal static void ShowHelp(Control parent, string page)
		{
			ModuleConfiguration config =
				GlobalRegistry.SolutionManifest.GetModuleConfig("SBA_Connector",  VSFLayer.Business );
			// If the module configuration is missing, help silently does nothing.
			if (config == null) return;

			string appPath = config.ApplicationPath;

			string fileName = "SBA_POS_Connector_Help.chm";

			// The path is built by plain concatenation, so an ApplicationPath of "C:\App\" yields
			// "C:\App\Docs\SBA_POS_Connector_Help.chm", which opens at the given topic page.
			Help.ShowHelp(parent, appPath + @"Docs\" + fileName, HelpNavigator.Topic, page);
		}
	}
}
