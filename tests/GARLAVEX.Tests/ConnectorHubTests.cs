using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GARLAVEX.Platform;
using GARLAVEX.SBA.POSConnect;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The add-in's jobs that call the connector hub (the stand-in test.sh starts): the update check,
	/// the registration pages and the licence check. Their dialogs are answered under Xvfb.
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
				Assert.IsType<UpdateUI>(Assert.Single(forms));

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
		public void RegistrationPagesSendTheDataToTheHubAndSaveTheStatus()
		{
			string docs = Path.Combine(Path.Combine(TestMachine.Folder, "SBA Connector"), "Docs");
			Directory.CreateDirectory(docs);
			File.WriteAllText(Path.Combine(docs, "Registration Benefits.rtf"), @"{\rtf1\ansi Registered users hear of updates first.\par}");
			GlobalRegistry.MachineConfig.RegistrationStatus = (int)RegistrationHelper.RegistrationStatus.statusFirstTime;
			string company = "Harbor Goods " + Guid.NewGuid().ToString("N").Substring(0, 8);
			bool emptyNameRefused = false;

			List<Form> pages = Answering(RegistrationHelper.CheckRegistrationStatus, delegate(Form form)
			{
				if (!(form is RegistrationCollectData))
				{
					((Button)form.AcceptButton).PerformClick();
					return;
				}
				Button next = (Button)form.AcceptButton;
				((ComboBox)Field(form, "companyStateCombo")).SelectedIndex = 0;
				Field(form, "companyCityText").Text = "Portside";
				Field(form, "companyZipText").Text = "12345";
				Field(form, "companyPhoneText").Text = "555-0100";
				Field(form, "companyNameText").Text = company;
				Assert.True(next.Enabled);
				// A required field emptied: Next is refused and the page stays.
				Field(form, "companyNameText").Text = "";
				next.PerformClick();
				emptyNameRefused = !next.Enabled && !Field(form, "contactFirstNameText").Visible;
				Field(form, "companyNameText").Text = company;
				next.PerformClick();
				Field(form, "contactFirstNameText").Text = "Ada";
				Field(form, "contactLastNameText").Text = "Moss";
				Field(form, "contactEmailText").Text = "ada@harbor.example";
				Field(form, "contactPhoneText").Text = "555-0101";
				next.PerformClick();
				next.PerformClick();
			});

			Assert.True(emptyNameRefused);
			Assert.Equal(3, pages.Count);
			Assert.IsType<RegistrationBenefits>(pages[0]);
			Assert.IsType<RegistrationCollectData>(pages[1]);
			Assert.IsType<RegistrationConfirmation>(pages[2]);
			string calls = File.ReadAllText(Environment.GetEnvironmentVariable("GARLAVEX_WEB_LOG"));
			Assert.Contains("ConnectorRegister\tLicenseNum=\tRegConnector.FirstName=Ada\tRegConnector.LastName=Moss", calls);
			Assert.Contains("RegConnector.Company=" + company + "\t", calls);
			// The two e-mail boxes the form checks by default, as a list.
			Assert.Contains("RegConnector.ContactInfo=Microsoft.Email,Partners.Email\t", calls);
			int saved = Registry.GetIntegerKey(@"SOFTWARE\BeldaVex", "Settings", "RegistrationStatus", 0);
			Assert.Equal((int)RegistrationHelper.RegistrationStatus.statusRegistered, saved & (int)RegistrationHelper.RegistrationStatus.statusMask);
		}

		[Fact]
		public void LicenceCheckReportsTheEvaluationAndTheHubRefusesActivation()
		{
			Assert.NotNull(TestMachine.Folder);
			// A fresh machine: no licence stored for the product yet.
			string product = GARLAVEX.SBA.POSConnect.Utils.PointOfSaleTarget() == "MSRMS12" ? "GARLAVEXConnector" : "MSConnector";
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BeldaVex\License").DeleteValue(product, false);
			License license = new License(product);
			string warning = null;
			bool usable = false;

			List<Form> forms = Answering(delegate { usable = ActivationHelper.CheckAndActivate(); }, delegate(Form form)
			{
				warning = Field(form, "warningLabel").Text;
				Dismiss(form);
			});

			Assert.IsType<ActivationUI>(Assert.Single(forms));
			Assert.Equal("Warning: Product must be activated by " + DateTime.Now.AddDays(15).ToShortDateString(), warning);
			Assert.True(usable);
			Assert.Equal(ActivateStatus.activationFailure, new ActivationService().Activate(product, Guid.NewGuid(), "ABCDEFGHIJKLMNOP"));
			Assert.Equal(License.Status.Unactivated, license.CheckLicense());
		}

		/// <summary>
		/// Runs job, answering each form it opens once (in the order they open) from a WinForms timer.
		/// </summary>
		private static List<Form> Answering(MethodInvoker job, Action<Form> answer)
		{
			List<Form> seen = new List<Form>();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.Visible && !seen.Contains(form))
					{
						seen.Add(form);
						answer(form);
						return;
					}
				}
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

		private static void Dismiss(Form form)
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
	}
}
