/*
 * A zone entity defined by a name and either a state or a pair of zip values, linked to its zone
 * group by a local id and a remote id. FindZone matches zones by GlobalId, and
 * ZoneGroup.DataSyncCopyTo relies on it to pair zones during a sync.
 */
using System.Xml.Serialization;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class Zone : Entity
	{
		private const int DefaultZoneId = 0;

		private BusinessString name;	
		private BusinessId zoneGroupId;
		private BusinessId zoneGroupRemoteId;
		private BusinessString state;
		private BusinessString zip1;
		private BusinessString zip2;

		public override BusinessString Name { get { return this.name; } set { this.name = value; } }
		public BusinessId ZoneGroupId { get { return this.zoneGroupId; } set { this.zoneGroupId = value; } }
		public BusinessId ZoneGroupRemoteId { get { return this.zoneGroupRemoteId; } set { this.zoneGroupRemoteId = value; } }
		public BusinessString State { get { return this.state; } set { this.state = value; } }
		public BusinessString Zip1 { get { return this.zip1; } set { this.zip1 = value; } }
		public BusinessString Zip2 { get { return this.zip2; } set  { this.zip2 = value; } }

		/// <summary>
		/// Returns the zone ID of the default zone
		/// </summary>
		/// <returns></returns>
		public static BusinessId GetDefaultZoneId()
		{
			// Builds a new BusinessId from 0 on each call, so callers never share one instance.
			return new BusinessId(Zone.DefaultZoneId);
		}

		// Search the zones collection for an ID that matches globalId. Return
		// the match.
		//
		public static Zone FindZone(EntityCollection zones, BusinessString globalId)
		{
			// A null collection or null Entities gives null rather than throwing. Each entity is
			// cast to Zone, and the first GlobalId match wins.
			if (zones != null && zones.Entities != null)
			{
				foreach(Entity entity in zones.Entities)
				{
					Zone zone = (Zone) entity;
					if (zone.GlobalId == globalId)
						return zone;
				}
			}

			return null;
		}

		public Zone()
		{
		}

		/// <summary>
		/// This constructor leaves Zip1 and Zip2 null, the zip constructor leaves State null, and
		/// the parameterless one leaves every field null.
		/// </summary>
		public Zone(string name, string state)
		{
			this.name = new BusinessString(name);
			this.state = new BusinessString(state);
		}

		public Zone(string name, string zip1, string zip2)
		{
			this.name = new BusinessString(name);
			this.zip1 = new BusinessString(zip1);
			this.zip2 = new BusinessString(zip2);
		}

	}
}
