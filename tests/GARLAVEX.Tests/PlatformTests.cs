/*
 * Checks the platform layer one service at a time on the test machine: machine settings written to
 * the registry and read back, the logger, the string cipher, XML serialization, file packing, and
 * the rules engine. Each test builds its own input, calls the platform API directly and asserts on
 * the returned value or on what lands on disk or in the registry.
 */
using System;
using System.Collections;
using System.IO;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Engines;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.Serialization;
using Xunit;

namespace GARLAVEX.Tests
{
	public class PlatformTests
	{
		public PlatformTests()
		{
			// Only the read matters: xUnit builds a new instance for every test, so whatever setup
			// the TestMachine.Folder getter performs runs before each one.
			string folder = TestMachine.Folder;
		}

		[Fact]
		public void MachineSettingsAreSavedToAndReadFromTheRegistry()
		{
			// Values are written through one instance and read through a fresh one, so the asserts
			// can only pass if they come back from the registry and not from fields held in
			// memory.
			CMachineConfig written = new CMachineConfig();
			written.GARLAVEXFolderPath = TestMachine.Folder;
			written.SiteId = 42;
			written.SiteKey = "store-42";
			written.AccessKey = "secret access";
			written.InstallSettings();

			CMachineConfig read = new CMachineConfig();
			Assert.Equal(TestMachine.Folder, read.GARLAVEXFolderPath);
			Assert.Equal(42, read.SiteId);
			Assert.Equal("store-42", read.SiteKey);
			Assert.Equal("secret access", read.AccessKey);
			// The raw registry value under Settings\AccessKey must differ from the plain text, so
			// the key is stored transformed and only the config property returns it readable.
			Assert.NotEqual("secret access", GARLAVEX.Platform.Registry.GetStringKey(@"SOFTWARE\BeldaVex", "Settings", "AccessKey", null));
			Assert.True(Directory.Exists(read.CentralCommonBinPath));
		}

		[Fact]
		public void LoggerWritesEntriesToTheLogFileOfItsLog()
		{
			// LogPath is joined to the file name with no separator, so it has to end in one; the
			// file name follows the Logs.Test member the entry is written to.
			string file = GlobalRegistry.MachineConfig.LogPath + "Test.log";
			Logger.LogError(Logger.Logs.Test, "PlatformTests", "context", null, "something failed");
			Assert.True(File.Exists(file));
			string text = File.ReadAllText(file);
			Assert.Contains("[Error]", text);
			Assert.Contains("something failed", text);
		}

		[Fact]
		public void EncryptDecryptRoundTrip()
		{
			EncryptDecrypt crypt = new EncryptDecrypt();
			string cipher = crypt.EncryptData("Password=pa55");
			Assert.NotNull(cipher);
			Assert.DoesNotContain("pa55", cipher);
			Assert.Equal("Password=pa55", crypt.DecryptData(cipher));
			// Input that is not a cipher comes back as null rather than raising an exception.
			Assert.Null(crypt.DecryptData("not a cipher"));
		}

		[Fact]
		public void SerializeWritesAndReadsAnXmlFile()
		{
			string file = Path.Combine(TestMachine.Folder, "address.xml");
			Address address = new Address();
			address.Address1 = "1 Main St";
			address.City = "Springfield";
			// CreateFile and ReadFile are given the same type and root name "Address"; each
			// returns true on success, and ReadFile hands the result out as object, hence the
			// cast.
			Assert.True(Serialize.CreateFile(file, address, typeof(Address), "Address"));

			object value;
			Assert.True(Serialize.ReadFile(file, out value, typeof(Address), "Address"));
			Address read = (Address)value;
			Assert.Equal("1 Main St", read.Address1);
			Assert.Equal("Springfield", read.City);
		}

		[Fact]
		public void FilePackAndUnpackRestoreTheFile()
		{
			string plain = Path.Combine(TestMachine.Folder, "plain.txt");
			string packed = Path.Combine(TestMachine.Folder, "plain.pak");
			string unpacked = Path.Combine(TestMachine.Folder, "unpacked.txt");
			File.WriteAllText(plain, "Store 42 daily totals");

			Assert.True(FileHandler.FilePack(plain, packed));
			// The packed bytes must differ from the plain ones, so packing transforms the content
			// rather than copying it.
			Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(packed));
			Assert.True(FileHandler.FileUnpack(packed, unpacked));
			Assert.Equal("Store 42 daily totals", File.ReadAllText(unpacked));
		}

		[Fact]
		public void RulesEngineRunsTheActionsOfRulesWhoseConditionsHold()
		{
			EventLibrary library = new EventLibrary("Test", VSFLayer.Platform);
			library.AddEvent(new BusinessEvent(1));
			// Event 1 gets one rule with two conditions; MarkHit sets the "hit" key, so the key
			// being present in the context dictionary shows the action ran.
			BusinessRule rule = new BusinessRule("Widget sites", new RuleAction(MarkHit));
			rule.AddCondition("Site.Name", OpType.EQ, new BusinessString("Widget"));
			// A constant true condition keeps an earlier failure.
			rule.AddCondition(true);
			library.Subscribe(1, rule);

			EventContext context = new EventContext();
			Site site = new Site();
			site.Name = new BusinessString("Gadget");
			context.SetEntity(site);
			// With the site named Gadget the equality condition fails and nothing is set; renaming
			// it to Widget on the same context makes both conditions hold.
			library.FireEvent(1, context);
			Assert.False(context.Dictionary.ContainsKey("hit"));

			site.Name = new BusinessString("Widget");
			library.FireEvent(1, context);
			Assert.Equal(true, context.Dictionary["hit"]);

			// A number compares as a number; a condition on a property the context lacks fails.
			library.AddEvent(new BusinessEvent(2));
			BusinessRule big = new BusinessRule("Big sites", new RuleAction(MarkHit));
			// Event 2 has two rules subscribed, and only this one can fire, because the context
			// holds a Site but no Customer. Trace: Id 5 > 9 fails, no hit; Id 10 > 9 holds, hit
			// set.
			big.AddCondition(new Condition("Site.Id", OpType.GT, 9));
			library.Subscribe(2, big);
			BusinessRule named = new BusinessRule("Customers' sites", new RuleAction(MarkHit));
			named.AddCondition("Customer.Name", OpType.EQ, "Site.Name");
			library.Subscribe(2, named);
			// Cleared first, because the key left by event 1 would otherwise make the first assert
			// on event 2 fail whatever the rules do.
			context.Dictionary.Remove("hit");
			site.Id = new BusinessId(5);
			library.FireEvent(2, context);
			Assert.False(context.Dictionary.ContainsKey("hit"));
			site.Id = new BusinessId(10);
			library.FireEvent(2, context);
			Assert.Equal(true, context.Dictionary["hit"]);
		}

		private static bool MarkHit(EventContext context)
		{
			context.Dictionary["hit"] = true;
			return true;
		}
	}
}
