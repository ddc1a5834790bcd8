/*
 * Round-trips a shipping carrier and its two services through CentralShippingCarrierDTO. The
 * writer serializes into a memory stream between BeginSerialization and EndSerialization. A reader
 * then deserializes from a copy of those bytes. The test checks that the ids, names, URL, service
 * order and each service's weight flag come back unchanged.
 */
using System.IO;
using GARLAVEX.DTOs;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>Central XML exchange: an entity and its child collection through its 006 document
	/// (reading creates entities through the installed connector).</summary>
	public class ExchangeTests
	{
		public ExchangeTests()
		{
			// Reading Folder runs its one-time machine setup before the connector is installed.
			string folder = TestMachine.Folder;
			StoreConnector.Install();
		}

		[Fact]
		public void ShippingCarrierDocumentRoundTrip()
		{
			ShippingCarrier carrier = new ShippingCarrier();
			carrier.GarlavexId = new BusinessId(7);
			carrier.Name = new BusinessString("Parcel Express");
			carrier.URL = new URL("http://parcel.example");
			foreach (string name in new string[] { "Ground", "Overnight" })
			{
				ShippingService service = new ShippingService();
				// Each id is the name's length, so Ground gets 6 and Overnight gets 9; the
				// read-back expects 6 on the first service.
				service.GarlavexId = new BusinessId(name.Length);
				service.Name = new BusinessString(name);
				service.ChargeByWeight = name == "Ground";
				carrier.Services.Add(service);
			}

			MemoryStream stream = new MemoryStream();
			CentralShippingCarrierDTO writer = new CentralShippingCarrierDTO();
			writer.BeginSerialization(stream, null);
			writer.SerializeObject(carrier);
			writer.EndSerialization();

			CentralShippingCarrierDTO reader = new CentralShippingCarrierDTO();
			// The reader gets a new stream over the written bytes, which starts at position 0,
			// whereas the writer's stream is left at its end.
			reader.BeginDeserialization(new MemoryStream(stream.ToArray()));
			ShippingCarrier read = (ShippingCarrier)reader.DeserializeNextObject();
			Assert.Null(reader.DeserializeNextObject());
			reader.EndDeserialization();

			Assert.Equal(7, read.GarlavexId.Value);
			Assert.Equal("Parcel Express", (string)read.Name);
			Assert.Equal("http://parcel.example", (string)read.URL);
			Assert.Equal(2, read.Services.Count);
			ShippingService ground = (ShippingService)read.Services[0];
			Assert.Equal("Ground", (string)ground.Name);
			Assert.Equal(6, ground.GarlavexId.Value);
			Assert.True(ground.ChargeByWeight);
			Assert.False(((ShippingService)read.Services[1]).ChargeByWeight);
		}
	}
}
