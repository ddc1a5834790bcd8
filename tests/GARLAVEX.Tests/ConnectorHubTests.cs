using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using GARLAVEX.Platform;
using GARLAVEX.SBA.POSConnect;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The add-in's jobs that call the connector hub (the stand-in test.sh starts): the update check,
	/// and the registration pages and licence check every menu action runs first. Their dialogs are
	/// answered under Xvfb.
	/// </summary>
	public class ConnectorHubTests
	{
		[Fact]
		public void CheckForUpdatesOpensTheUpdateDialogForANewerVersionAndSaysNoneForTheSame()
		{
			Assert.NotNull(TestMachine.Folder);
			// The version the stand-in offers (read on each call).
			string offered = Environment.GetEnvironmentVariable("GARLAVEX_WEB_VERSION_FILE");
			Version current = typeof(UpdateHelper).Assembly.GetName().Version;
			BrileNexDriver driver = new BrileNexDriver();
			try
			{
				File.WriteAllText(offered, new Version(current.Major + 1, 0, 0, 0).ToString());
				List<Form> forms = Answering(delegate { driver.DoAction("POS_CheckUpdates", null, null, null, null); }, Dismiss);
				// In a new session the registration and licence dialogs come first.
				Assert.IsType<UpdateUI>(forms[forms.Count - 1]);

				File.WriteAllText(offered, current.ToString());
				forms = Answering(delegate { driver.DoAction("POS_CheckUpdates", null, null, null, null); }, Dismiss);
				Form message = Assert.Single(forms);
				Assert.IsNotType<UpdateUI>(message);
				Assert.Equal("Product Updates", message.Text);
			}
			finally
			{
				File.Delete(offered);
			}
		}

		[Fact]
		public void AMenuActionOnAFreshMachineStartsTheEvaluationOffersRegistrationAndRuns()
		{
			AddInTests.InstallAddIn();
			string product = LicensedProduct();
			// A fresh machine: no licence stored for the product, never asked to register.
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BeldaVex\License").DeleteValue(product, false);
			GlobalRegistry.MachineConfig.RegistrationStatus = (int)RegistrationHelper.RegistrationStatus.statusFirstTime;
			NewSession();
			string warning = null;

			List<Form> forms = Answering(delegate { new BrileNexDriver().DoAction("POS_CheckUpdates", null, null, null, null); }, delegate(Form form)
			{
				if (form is ActivationUI)
					warning = Field(form, "warningLabel").Text;
				Dismiss(form);
			});

			Assert.Equal(3, forms.Count);
			Assert.IsType<RegistrationBenefits>(forms[0]);
			Assert.IsType<ActivationUI>(forms[1]);
			Assert.Equal("Warning: Product must be activated by " + DateTime.Now.AddDays(15).ToShortDateString(), warning);
			Assert.Equal(License.Status.Unactivated, new License(product).CheckLicense());
			// The action ran: the update check's answer.
			Assert.Equal("Product Updates", forms[2].Text);
		}

		[Fact]
		public void AMenuActionDoesNotRunOnceTheEvaluationHasExpired()
		{
			Assert.NotNull(TestMachine.Folder);
			string product = LicensedProduct();
			// The licence as License stores it once the evaluation's 15 days have passed.
			LicenseData expired = new LicenseData();
			expired.LicenseGuid = Guid.NewGuid();
			expired.Created = expired.FirstUse = DateTime.Now.AddDays(-20);
			expired.Expired = DateTime.Now.AddDays(-5);
			typeof(License).GetMethod("StoreLicense", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new License(product), new object[] { expired });
			GlobalRegistry.MachineConfig.RegistrationStatus = (int)RegistrationHelper.RegistrationStatus.statusRegistered;
			NewSession();
			try
			{
				List<Form> forms = Answering(delegate { new BrileNexDriver().DoAction("POS_CheckUpdates", null, null, null, null); }, Dismiss);

				// The activation dialog, then the expiry message; no update check.
				Assert.Equal(2, forms.Count);
				Assert.IsType<ActivationUI>(forms[0]);
				Assert.EndsWith(" Licensing", forms[1].Text);
			}
			finally
			{
				// Later tests start a new evaluation.
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BeldaVex\License").DeleteValue(product, false);
			}
		}

		[Fact]
		public void RegistrationPagesSendTheTypedDataToTheHubAndSaveTheStatus()
		{
			AddInTests.InstallAddIn();
			GlobalRegistry.MachineConfig.RegistrationStatus = (int)RegistrationHelper.RegistrationStatus.statusFirstTime;
			string company = "Harbor Goods " + Guid.NewGuid().ToString("N").Substring(0, 8);
			bool stateRequired = false, unreachable = true, finished = false;
			List<Form> warning = null;

			// One click a tick, as a user clicks: Register, the three pages, Finish.
			Action<Form> register = delegate(Form form)
			{
				if (form is RegistrationBenefits)
					Click(form, "registerButton");
				else if (form is RegistrationConfirmation)
					((Button)form.AcceptButton).PerformClick();
				else if (!(form is RegistrationCollectData) || finished)
					Dismiss(form);
				else if (Field(form, "companyNameText").Visible && Field(form, "companyNameText").Text.Length == 0)
				{
					// A company abroad types its state; without it Next stays disabled.
					((ComboBox)Field(form, "companyCountryCombo")).SelectedItem = "Norway";
					Field(form, "companyNameText").Text = company;
					Field(form, "companyCityText").Text = "Bergen";
					Field(form, "companyZipText").Text = "5003";
					Field(form, "companyPhoneText").Text = "555-0100";
					stateRequired = !Field(form, "nextButton").Enabled;
					Click(form, "nextButton");
				}
				else if (Field(form, "companyNameText").Visible)
				{
					Field(form, "companyStateText").Text = "Vestland";
					Click(form, "nextButton");
				}
				else if (Field(form, "contactFirstNameText").Visible)
				{
					Field(form, "contactFirstNameText").Text = "Ada";
					Field(form, "contactLastNameText").Text = "Moss";
					Field(form, "contactEmailText").Text = "ada@harbor.example";
					Field(form, "contactPhoneText").Text = "555-0101";
					Click(form, "nextButton");
				}
				else
				{
					// The first time, the hub can't be reached when Finish is clicked.
					finished = true;
					if (unreachable)
					{
						WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 9);
						warning = Answering(delegate { Click(form, "nextButton"); }, Dismiss);
					}
					else
						Click(form, "nextButton");
				}
			};
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			List<Form> pages;
			try
			{
				pages = Answering(RegistrationHelper.ShowRegistrationPages, register);
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
			}
			// The warning, and the pages end with the registration to be retried.
			Assert.Equal(2, pages.Count);
			Assert.Equal("Product Registration", Assert.Single(warning).Text);
			int status = Registry.GetIntegerKey(@"SOFTWARE\BeldaVex", "Settings", "RegistrationStatus", 0);
			Assert.Equal((int)RegistrationHelper.RegistrationStatus.statusRetrying, status & (int)RegistrationHelper.RegistrationStatus.statusMask);

			unreachable = finished = false;
			pages = Answering(RegistrationHelper.ShowRegistrationPages, register);
			Assert.True(stateRequired);
			Assert.Equal(3, pages.Count);
			Assert.IsType<RegistrationBenefits>(pages[0]);
			Assert.IsType<RegistrationCollectData>(pages[1]);
			Assert.IsType<RegistrationConfirmation>(pages[2]);
			string calls = File.ReadAllText(Environment.GetEnvironmentVariable("GARLAVEX_WEB_LOG"));
			Assert.Contains("ConnectorRegister\tLicenseNum=\tRegConnector.FirstName=Ada\tRegConnector.LastName=Moss", calls);
			Assert.Contains("RegConnector.Company=" + company + "\t", calls);
			Assert.Contains("RegConnector.City=Bergen\tRegConnector.Zip=5003\tRegConnector.State=Vestland\t", calls);
			// The two e-mail boxes the form checks by default, as a list.
			Assert.Contains("RegConnector.ContactInfo=Microsoft.Email,Partners.Email\t", calls);
			int saved = Registry.GetIntegerKey(@"SOFTWARE\BeldaVex", "Settings", "RegistrationStatus", 0);
			Assert.Equal((int)RegistrationHelper.RegistrationStatus.statusRegistered, saved & (int)RegistrationHelper.RegistrationStatus.statusMask);
		}

		/// <summary>The name the add-in keeps its licence under, by the store connector installed.</summary>
		private static string LicensedProduct()
		{
			return GARLAVEX.SBA.POSConnect.Utils.PointOfSaleTarget() == "MSRMS12" ? "GARLAVEXConnector" : "MSConnector";
		}

		/// <summary>The add-in in a new session of its host: registration and licence not checked yet.</summary>
		private static void NewSession()
		{
			typeof(RegistrationHelper).GetField("_statusChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			typeof(ActivationHelper).GetField("_activationStatus", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		/// <summary>
		/// Runs job, giving answer the newest modal form shown on each tick of a WinForms timer (one
		/// step a tick, so each click takes effect as a user's does); returns the forms answered, in
		/// the order they opened.
		/// </summary>
		internal static List<Form> Answering(MethodInvoker job, Action<Form> answer)
		{
			List<Form> seen = new List<Form>();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form shown = null;
				foreach (Form form in Application.OpenForms)
					if (form.Visible && form.Modal)
						shown = form;
				if (shown == null)
					return;
				if (!seen.Contains(shown))
					seen.Add(shown);
				answer(shown);
			};
			timer.Start();
			try
			{
				job();
			}
			finally
			{
				timer.Dispose();
			}
			return seen;
		}

		internal static void Dismiss(Form form)
		{
			if (form.CancelButton != null)
				((Button)form.CancelButton).PerformClick();
			else
				form.Close();
		}

		private static Control Field(Form form, string name)
		{
			return form.Controls.Find(name, true)[0];
		}

		private static void Click(Form form, string name)
		{
			((Button)Field(form, name)).PerformClick();
		}
	}
}
