// Example for part 005's data sync bookkeeping, as a program that sends the store's customers to
// Central would do it: IsDataSyncNeeded (customers never sent, and Central's time of the last sync),
// BeginDataSync / GetNextDataSyncEntity (all customers on a first sync, otherwise those changed since),
// EndDataSync (records the times through garlavex_UpdateDataSyncTime), the deletion records
// (DeletedEntity) that deleting an entity Central knows leaves for the next sync, and
// ResetEntitySyncStatus. The procedures are the ones the connector's Customer map names.
// Needs the machine settings of an installed store connector (see the README) and, from the
// checkout, after the build, Mono's C# shell:
//   csharp -r:bin/VSFBase.dll -r:bin/VSFEntities.dll stubs/Examples/DataSync.cs
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.Entities;

DBEntityMapper mapper = BusinessRegistry.Factory.CreateCustomer().EntityMapper;
DateTime lastCentral;
int neverSent = mapper.IsDataSyncNeeded(out lastCentral);
bool first = lastCentral == Timeline.GetEarlyDate();
Console.WriteLine("{0} customers never sent; last sync {1}", neverSent, first ? "none" : lastCentral.ToString("s"));
int count = mapper.BeginDataSync(first ? DataSyncType.Full : DataSyncType.Partial, lastCentral);
Console.WriteLine("{0} sync: {1} customers to send", first ? "Full" : "Partial", count);
Entity entity;
while ((entity = mapper.GetNextDataSyncEntity()) != null)
	Console.WriteLine("  customer {0}: {1} {2}", entity.Id, ((Customer)entity).FirstName, ((Customer)entity).LastName);
DateTime central = DateTime.Now;  // the time Central gives back for this sync
mapper.EndDataSync("Customer", central);
neverSent = mapper.IsDataSyncNeeded(out lastCentral);
Console.WriteLine("Last sync now {0}", lastCentral.ToString("s"));

DeletedEntity deleted = new DeletedEntity();
DiscountRule rule = BusinessRegistry.Factory.CreateDiscountRule();
rule.Name = new BusinessString("Example rule");
rule.GarlavexId = new BusinessId(7001);  // Central's id: deleting it leaves a record for Central
rule.Save();
rule.Delete();
foreach (DeletedEntity record in deleted.GetDeletedEntities("DiscountRule"))
	Console.WriteLine("Deleted DiscountRule {0} (Central id {1}) to report", record.Id, record.GarlavexId);
deleted.DeleteAll("DiscountRule");  // after Central took them
Console.WriteLine("{0} deletion records left", deleted.GetNumDeleted("DiscountRule"));
DBEntityMapper.ResetEntitySyncStatus();
neverSent = mapper.IsDataSyncNeeded(out lastCentral);
Console.WriteLine("After reset the next sync is {0}", lastCentral == Timeline.GetEarlyDate() ? "a full one" : "partial");
