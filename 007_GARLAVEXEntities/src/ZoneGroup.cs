/*
 * A zone group entity holding a name, an out-of-zone message, a ZoneType and a collection of
 * zones. Both constructors start Zones as an empty collection. DataSyncCopyTo extends the base
 * copy by syncing the target's zones and linking them back to this group.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class ZoneGroup : Entity
	{
		private BusinessString _name;
		private BusinessString _outOfZoneMessage;
		private ZoneType _zoneType;
		private EntityCollection _zones;

		public override BusinessString Name
		{
			get { return this._name; }
			set { this._name = value; }
		}
		public BusinessString OutOfZoneMessage
		{
			get { return this._outOfZoneMessage; }
			set { this._outOfZoneMessage = value; }
		}
		public ZoneType ZoneType
		{
			get { return this._zoneType; }
			set { this._zoneType = value; }
		}
		public EntityCollection Zones
		{
			get { return _zones; }
			set { _zones = value; }
		}

		public override void DataSyncCopyTo(Entity entityTo)
		{
			base.DataSyncCopyTo(entityTo);
			// Zones are copied only when the target is a ZoneGroup whose Zones and Entities are
			// non-null. Otherwise, only the base copy happens.
			if (entityTo is ZoneGroup && ((ZoneGroup) entityTo).Zones != null && ((ZoneGroup) entityTo).Zones.Entities != null)
			{
				// This runs on every copy that reaches this point, before this group's Zones is
				// searched.
				this.LoadAssociations();
				foreach (Entity e in ((ZoneGroup) entityTo).Zones.Entities)
				{
					Zone z = (Zone) e;
					if (z == null) continue;

					// Each target zone is matched to a zone here by GlobalId. The match copies its
					// data onto the target zone, then the target's group links are set from this
					// group's GarlavexId and Id. Unmatched target zones keep their old values.
					Zone zTo = Zone.FindZone(this.Zones, z.GlobalId);
					if (zTo != null)
					{
						zTo.DataSyncCopyTo(z);
						z.ZoneGroupId = BusinessId.Copy(this.GarlavexId);
						z.ZoneGroupRemoteId = BusinessId.Copy(this.Id);
					}
				}
			}
		}

		public ZoneGroup(string name, string outOfZoneMessage, ZoneType type)
		{
			this._name = new BusinessString(name);
			this._outOfZoneMessage = new BusinessString(outOfZoneMessage);
			this._zoneType = type;
			this._zones = new EntityCollection();
		}

		public ZoneGroup()
		{
			_zones = new EntityCollection();
		}
	}
}
