/*
 * Tests data-sync bookkeeping through DBEntityMapper, deletion records through DeletedEntity, and
 * two example pages served by a separate web server process. xUnit creates ExampleWebSite once for
 * the class and passes it to every test. ExampleWebSite copies the pages and two binaries into a
 * web folder, starts the server and waits until it answers. The web tests then fetch pages with
 * WebClient. PostBack replays a page's hidden fields together with chosen button fields, so that
 * state carried in those fields survives from one request to the next.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.Entities;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Part 005's calls whose callers are other programs, run as stubs/Examples does: data sync
	/// bookkeeping on the store database, CPostForm and CheckedTextBox on pages served by
	/// stubs/WebHost.
	/// </summary>
	public class PlatformExampleTests : IClassFixture<ExampleWebSite>
	{
		private readonly ExampleWebSite _site;

		public PlatformExampleTests(ExampleWebSite site)
		{
			_site = site;
			// xUnit builds a new instance for each test, so the connector is installed before
			// every test.
			StoreConnector.Install();
		}

		[Fact]
		public void CustomerDataSyncSendsTheCustomersAndRecordsTheSyncTimes()
		{
			// Clearing the sync status first makes the last Central time start at the early date,
			// whatever earlier tests did.
			DBEntityMapper.ResetEntitySyncStatus();
			Customer added = BusinessRegistry.Factory.CreateCustomer();
			added.FirstName = new BusinessString("Dana");
			added.LastName = new BusinessString("Sync");
			added.Save();
			// This count is taken after the save, so it includes the new customer; a full sync
			// must send exactly this many.
			int customers = StoreConnector.Execute("SELECT COUNT(*) FROM [Customer]");
			DBEntityMapper mapper = added.EntityMapper;

			DateTime lastCentral;
			int unsynced = mapper.IsDataSyncNeeded(out lastCentral);
			Assert.True(unsynced > 0);
			Assert.Equal(Timeline.GetEarlyDate(), lastCentral);
			// A full sync covers every customer, including ones that were already synced, not only
			// the unsynced count.
			Assert.Equal(customers, mapper.BeginDataSync(DataSyncType.Full, lastCentral));
			System.Collections.Generic.List<int> sent = new System.Collections.Generic.List<int>();
			Entity entity;
			while ((entity = mapper.GetNextDataSyncEntity()) != null)
				sent.Add(Assert.IsType<Customer>(entity).Id.Value);
			Assert.Equal(customers, sent.Count);
			Assert.Contains(added.Id.Value, sent);
			// Central answers with its id for the new customer; then the sync ends at Central's time.
			added.GarlavexId = new BusinessId(9001);
			// Giving the customer a Central id is what lowers the next IsDataSyncNeeded count by
			// one.
			added.Save(true);
			DateTime central = DateTime.Now.AddSeconds(1);
			// This rounds down to a whole second one second ahead, so 10:15:30.700 becomes
			// 10:15:31.000; the time read back can then be compared exactly and still lies after
			// the save.
			central = central.AddTicks(-(central.Ticks % TimeSpan.TicksPerSecond));
			mapper.EndDataSync("Customer", central);

			Assert.Equal(unsynced - 1, mapper.IsDataSyncNeeded(out lastCentral));
			Assert.Equal(central, lastCentral);
			Assert.Equal(unsynced - 1, mapper.BeginDataSync(DataSyncType.Partial, lastCentral));
			// The customer Central knows, changed here after that sync, goes with the next partial one.
			while (DateTime.Now <= central)
				System.Threading.Thread.Sleep(100);
			// The wait loop above ends only once the clock passes the sync time, so this edit is
			// newer than it and the partial sync counts the customer again.
			added.LastName = new BusinessString("Changed");
			added.Save();
			Assert.Equal(unsynced, mapper.BeginDataSync(DataSyncType.Partial, lastCentral));
			// Ending with a time a day later shows that the stored last time is whatever
			// EndDataSync is given.
			mapper.EndDataSync("Customer", central.AddDays(1));
			mapper.IsDataSyncNeeded(out lastCentral);
			Assert.Equal(central.AddDays(1), lastCentral);

			DBEntityMapper.ResetEntitySyncStatus();
			mapper.IsDataSyncNeeded(out lastCentral);
			Assert.Equal(Timeline.GetEarlyDate(), lastCentral);
		}

		[Fact]
		public void DeletingASyncedEntityLeavesADeletionRecordForTheNextSync()
		{
			DeletedEntity deleted = new DeletedEntity();
			// Removes records left by earlier runs so that the counts start at 0.
			deleted.DeleteAll("DiscountRule");
			DiscountRule local = BusinessRegistry.Factory.CreateDiscountRule();
			local.Name = new BusinessString("Local only");
			local.Save();
			local.Delete();
			// A rule with no Garlavex id leaves no deletion record.
			Assert.Equal(0, deleted.GetNumDeleted("DiscountRule"));

			DiscountRule rule = BusinessRegistry.Factory.CreateDiscountRule();
			rule.Name = new BusinessString("Spring sale");
			rule.GarlavexId = new BusinessId(7001);
			rule.Save();
			// GlobalId is set after the save but before Delete, and the record still carries it.
			rule.GlobalId = new BusinessString("central-8199");
			rule.Delete();
			ArrayList records = deleted.GetDeletedEntities("DiscountRule");
			DeletedEntity record = Assert.IsType<DeletedEntity>(Assert.Single(records));
			Assert.Equal(rule.Id.Value, record.Id.Value);
			Assert.Equal(7001, record.GarlavexId.Value);
			Assert.Equal("central-8199", (string)record.GlobalId);

			rule = BusinessRegistry.Factory.CreateDiscountRule();
			rule.Name = new BusinessString("Central delete");
			rule.GarlavexId = new BusinessId(7002);
			rule.Save();
			rule.CentralDelete();
			// CentralDelete adds no record, so the count stays at the one made for the earlier
			// rule.
			Assert.Equal(1, deleted.GetNumDeleted("DiscountRule"));
			deleted.DeleteAll("DiscountRule");
			Assert.Equal(0, deleted.GetNumDeleted("DiscountRule"));
		}

		[Fact]
		public void PostFormPostsItsFieldsToAHandlerThatAnswersSuccess()
		{
			string page = new WebClient().DownloadString(_site.Url + "PostForm.aspx");
			// Form encoding turns spaces into + and & into %26, and the page then escapes the
			// separating & as &amp;.
			Assert.Contains("<span id=\"Posted\">OrderId=1001&amp;Note=gift+wrap+%26+card</span>", page);
			Assert.Contains("<span id=\"Result\">SUCCESS</span>", page);
		}

		[Fact]
		public void CheckedTextBoxShowsAndAClickTogglesItAcrossPostbacks()
		{
			string page = new WebClient().DownloadString(_site.Url + "CheckedTextBox.aspx");
			Assert.Contains("value=\"Gift wrap\"", page);
			Assert.Contains("src=\"Images/CheckBoxOFF.gif\"", page);
			Assert.Contains("<span id=\"State\">unchecked</span>", page);

			// ASP.NET reports an image-button click by posting name.x and name.y; both are sent as
			// 5 here.
			string image = Regex.Match(page, "type=\"image\" name=\"([^\"]+)\"").Groups[1].Value;
			page = PostBack(page, image + ".x", "5", image + ".y", "5");
			Assert.Contains("src=\"Images/CheckBoxON.gif\"", page);
			Assert.Contains("<span id=\"State\">checked</span>", page);
			// A postback with only the hidden fields keeps the box checked, so the state travels
			// in those fields.
			page = PostBack(page);
			Assert.Contains("src=\"Images/CheckBoxON.gif\"", page);
			Assert.Contains("<span id=\"State\">checked</span>", page);
			string text = Regex.Match(page, "type=\"submit\" name=\"([^\"]+)\"").Groups[1].Value;
			// Posting the submit button under its name, with its caption as the value, toggles the
			// box back to unchecked.
			page = PostBack(page, text, "Gift wrap");
			Assert.Contains("src=\"Images/CheckBoxOFF.gif\"", page);
			Assert.Contains("<span id=\"State\">unchecked</span>", page);
		}

		/// <summary>Posts the page's form back with its hidden fields and the given name/value pairs.</summary>
		private string PostBack(string page, params string[] fields)
		{
			NameValueCollection form = new NameValueCollection();
			// The pattern only matches hidden inputs whose attributes come in the order type,
			// name, id, value. The values are HTML-decoded because the page escapes them.
			foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
				form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
			// Names sit at even indexes and each value follows its name; a pair overrides a hidden
			// field of the same name.
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			return System.Text.Encoding.UTF8.GetString(new WebClient().UploadValues(_site.Url + "CheckedTextBox.aspx", form));
		}
	}

	/// <summary>
	/// The example pages of stubs/Examples/Web, served on 127.0.0.1 by the web server stand-in
	/// (stubs/WebHost) from a copy in the test run's folder, with the platform assembly in its bin.
	/// </summary>
	public class ExampleWebSite : IDisposable
	{
		/// <summary>
		/// The trailing 18085 must match the port passed to WebHost in the constructor.
		/// </summary>
		public readonly string Url = "http://127.0.0.1:18085/";
		private readonly Process _server;

		public ExampleWebSite()
		{
			string root = TestMachine.Checkout;
			string pages = Path.Combine(root, "stubs/Examples/Web");
			// TrimEnd drops the trailing separator so that GetDirectoryName returns Folder's
			// parent; for example, /tmp/garlavex-tests/BeldaVex/ gives a site at
			// /tmp/garlavex-tests/web.
			string site = Path.Combine(Path.GetDirectoryName(TestMachine.Folder.TrimEnd(Path.DirectorySeparatorChar)), "web");
			foreach (string file in Directory.GetFiles(pages, "*", SearchOption.AllDirectories))
			{
				// Skipping the pages path and one separator keeps each file's relative path, for
				// example Images/CheckBoxOFF.gif.
				string copy = Path.Combine(site, file.Substring(pages.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy, true);
			}
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			foreach (string name in new string[] { "VSFBase.dll", "WebHost.exe" })
				File.Copy(Path.Combine(root, "bin", name), Path.Combine(site, "bin", name), true);
			// Runs WebHost under mono with the site folder and port as arguments, both quoted in
			// case they contain spaces.
			_server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(site, "bin", "WebHost.exe") + "\" \"" + site + "\" 18085") { UseShellExecute = false });
			// Polls up to 100 times with 200 ms pauses (about 20 seconds) until the server returns
			// an image; if it never does, the loop just ends.
			for (int i = 0; i < 100; i++)
			{
				try { new WebClient().DownloadString(Url + "Images/CheckBoxOFF.gif"); break; }
				catch (WebException) { System.Threading.Thread.Sleep(200); }
			}
		}

		public void Dispose()
		{
			_server.Kill();
			// Waiting for exit makes sure the process has ended before disposal returns.
			_server.WaitForExit();
		}
	}
}
