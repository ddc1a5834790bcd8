/*
 * Represents a named ship-to or contact location owned by a party, on top of the platform Address.
 * The owning party is kept as an id and as an object. The getter loads a Customer by id on first
 * read. The setter fills the id from the object, looking up a stored customer by GarlavexId or
 * GlobalId when the object has no Id. First and last names are not stored separately but split
 * from, and rebuilt into, the single Name value. Compare decides whether two locations are the
 * same, and DataSyncCopyTo carries the party id across in a sync.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.Entities
{
    [DependsOnEntity(typeof(Party), "Party")]
    public class Location : Address
    {
        #region Private Members

        ILocationQuery _query = null;

        BusinessId _partyId;
        Party _party;

        BusinessString _name;
        BusinessString _companyName;
        Phone _phone;
        Phone _fax;
        Email _email;

        string _firstName;
        string _lastName;

        #endregion //Private Members

        #region Public Properties

        /// <summary>
        /// Same pattern as the customer query: the cast is cached, and the getter throws when the
        /// mapper lacks ILocationQuery.
        /// </summary>
        public ILocationQuery Query
        {
            get
            {
                if (_query == null)
                    _query = EntityMapper as ILocationQuery;
                if (_query == null)
                {
                    String msg = String.Format("Location query type is not supported by the installed Application Connector");
                    throw new Exception(msg);
                }
                return _query;
            }
        }

        public BusinessId PartyId
        {
            get { return _partyId; }
            set { _partyId = value; }
        }

        public Party Party
        {
            get
            {
                // The party is always created and loaded as a Customer. A failed load is not
                // cached and is retried on the next read.
                if (_party == null && !BusinessId.NullId(_partyId))
                {
                    _party = BusinessRegistry.Factory.CreateCustomer();
                    if (!_party.Load(_partyId))
                        _party = null;
                }
                return _party;
            }
            set
            {
                _party = value;
                // The id is derived only while _partyId is null. If it is already set, assigning a
                // different party leaves the old id in place.
                if (_partyId == null)
                {
                    if (_party != null && !BusinessId.NullId(_party.Id))
                    {
                        _partyId = _party.Id;
                        return;
                    }

                    if (_party == null)
                        return;

                    // The lookup uses GarlavexId first, and GlobalId only when there is no
                    // GarlavexId. A match replaces the assigned object so that its Id can be used.
                    Customer customer = BusinessRegistry.Factory.CreateCustomer();
                    if (!BusinessId.NullId(_party.GarlavexId))
                    {
                        if (customer.LoadByGarlavexId(_party.GarlavexId))
                            _party = customer;
                    }
                    // only look up by Global-Id if the current customer doesn't have an Garlavex-Id.
                    else if (_party.GlobalId != null && customer.LoadByGlobalId(_party.GlobalId))
                        _party = customer; // set this id so we can cross reference in the database

                    // If no stored match was found and the party has no Id, _partyId stays null.
                    if (_party != null && !BusinessId.NullId(_party.Id))
                        _partyId = _party.Id;
                }
            }
        }

        public bool IsPrimary
        {
            // Reading Party here may trigger its lazy load.
            get { return (Party != null) && BusinessId.IsEqual(Party.PrimaryShipLocationId, Id); }
            // Assigning false does nothing. Assigning true changes the party in memory only; the
            // party is not saved here.
            set { if (value && (Party != null)) Party.PrimaryShipLocationId = BusinessId.Copy(Id); }
        }

        public override BusinessString Name
		{
			get
			{
                // _name is the single source for FirstName and LastName.
                return _name;
			}
			set
			{
                _name = value;
			}
		}

        public String FirstName
        {
            get
            {
                BusinessString firstName;
                BusinessString lastName;

                // Splits _name again on every read, and an empty part yields null.
                StrUtil.SplitFullName(_name, out firstName, out lastName);
                _firstName = (firstName == null || firstName.Value == null || firstName.Value.Length < 1) ? null : firstName.Label;

                return _firstName;
            }
            set
            {
                // Captures the last name from the current _name so that it survives the rebuild.
                _lastName = LastName;
                _firstName = value;
                // Rebuilds the full name from the new first name and the last name taken from _name.
                _name = StrUtil.CreateFullName(new BusinessString(_firstName), new BusinessString(_lastName));
            }
        }

        public String LastName
        {
            get
            {
                BusinessString firstName;
                BusinessString lastName;

                StrUtil.SplitFullName(_name, out firstName, out lastName);
                _lastName = (lastName == null || lastName.Value == null || lastName.Value.Length < 1) ? null : lastName.Label;

                return _lastName;
            }
            set
            {
                // Captures the first name from the current _name before the full name is rebuilt
                // with the new last name.
                _firstName = FirstName;
                _lastName = value;
                _name = StrUtil.CreateFullName(new BusinessString(_firstName), new BusinessString(_lastName));
            }
        }

        public BusinessString CompanyName
        {
            get { return _companyName; }
            set { _companyName = value; }
        }

        public Phone Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }

        public Phone Fax
        {
            get { return _fax; }
            set { _fax = value; }
        }

        public Email EMail
        {
            get { return _email; }
            set { _email = value; }
        }

        #endregion //Public Properties

        #region Constructors

        public Location()
        {
        }

        public Location(BusinessId partyId, GARLAVEX.Platform.Entities.Address address)
        {
            // A null address leaves every address field unset; only the party id is copied.
            _partyId = BusinessId.Copy(partyId);
            if (address != null)
            {
                Address1 = StrUtil.Copy(address.Address1);
                Address2 = StrUtil.Copy(address.Address2);
                City = StrUtil.Copy(address.City);
                State = StrUtil.Copy(address.State);
                Zip = StrUtil.Copy(address.Zip);
                Country = StrUtil.Copy(address.Country);
            }
        }

        #endregion //Constructors

        #region Helper Methods

        /// <summary>
        /// Locations match when their GarlavexIds are equal or their GlobalIds are equal. Otherwise
        /// every name, contact and address field must match. Two nulls are equal.
        /// </summary>
        public static bool Compare(Location location1, Location location2)
        {
            GARLAVEX.Platform.Entities.Address address1 = location1 as GARLAVEX.Platform.Entities.Address;
            GARLAVEX.Platform.Entities.Address address2 = location2 as GARLAVEX.Platform.Entities.Address;

            if (location1 != null && location2 != null)
            {
                // Matching ids return true at once, but different ids do not return false. Two
                // locations with different GarlavexIds still compare equal when all their fields
                // match.
                if (!BusinessId.NullId(location1.GarlavexId) && !BusinessId.NullId(location2.GarlavexId) && (location1.GarlavexId.Value == location2.GarlavexId.Value))
                    return true;

                if (location1.GlobalId != null && location2.GlobalId != null && StrUtil.Compare(location1.GlobalId.Value, location2.GlobalId.Value))
                    return true;

                // The names are compared by their split first and last parts, each derived from
                // Name.
                if (!StrUtil.Compare(location1.FirstName, location2.FirstName))
                    return false;

                if (!StrUtil.Compare(location1.LastName, location2.LastName))
                    return false;

                if (!StrUtil.Compare((string)location1.CompanyName, (string)location2.CompanyName))
                    return false;

                if (!StrUtil.Compare((string)location1.Phone, (string)location2.Phone))
                    return false;

                if (!StrUtil.Compare((string)location1.Fax, (string)location2.Fax))
                    return false;

                if (!StrUtil.Compare((string)(BusinessString)location1.EMail, (string)(BusinessString)location2.EMail))
                    return false;

                if (address1 != null && address2 != null)
                {
                    if (!GARLAVEX.Platform.Entities.Address.Compare(address1, address2))
                        return false;
                }
                else if (address1 == null && address2 != null || address1 != null && address2 == null)
                    return false;

                return true;
            }

            // Two nulls are equal; one null against a location is not.
            if (location1 == null && location2 == null)
                return true;

            return false;
        }

        #endregion //Helper Methods

        #region DataSync Methods

        public override void DataSyncCopyTo(Entity entityTo)
        {
            base.DataSyncCopyTo(entityTo);

            // entityTo must be a Location. Otherwise the as-cast yields null and the next line
            // throws.
            Location entityToLocation = entityTo as Location;
            entityToLocation.PartyId = this.PartyId;
        }

        #endregion //DataSync Methods
    }
}
