/*
 * Represents a customer's membership in a club on top of the generic Membership base, where the
 * club id and club object are the base GroupId and MembershipGroup under other names. The order
 * template and ship-to location are each held both as an id and as an object. Each getter loads
 * the object through the registry factory on first read, and the setters fill the id from the
 * assigned object. ValidatePaymentMethod checks the member's stored card number and MMYY
 * expiration, and throws a BusinessException at the first check that fails.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Membership.
	/// </summary>
	public class ClubMembership : Membership
	{
		public enum ShippingPreference
		{
			Ship,
			Pickup,
		}

		/// <summary>
		/// Cache for the OrderTemplate getter. Once it holds an object, that object is returned
		/// even if OrderTemplateId is changed afterwards.
		/// </summary>
		private OrderTemplate _orderTemplate = null;
		public BusinessId OrderTemplateId;
		public ShippingPreference ShipPreference;
		public BusinessId ShipServiceId;
		public BusinessId ShipToId;
		public BusinessString Comment;
		private Location _shiptoLocation = null;

		/// <summary>
		/// Reads and writes the base GroupId, so ClubId and GroupId are always the same value.
		/// </summary>
		public BusinessId ClubId
		{
			get
			{
				return GroupId;
			}
			set
			{
				GroupId = value;
			}
		}

		public Club Club
		{
			get
			{
				// The as-cast returns null when the base group is not a Club.
				return MembershipGroup as Club;
			}
			set
			{
				MembershipGroup = value;
			}
		}

		/// <summary>
		/// True only for the Pickup preference; assigning false selects Ship.
		/// </summary>
		public bool Pickup
		{
			get
			{
				if (ShipPreference == ShippingPreference.Pickup)
					return true;
				else
					return false;
			}
			set
			{
				if (value == true)
					ShipPreference = ShippingPreference.Pickup;
				else
					ShipPreference = ShippingPreference.Ship;
			}
		}

		public OrderTemplate OrderTemplate
		{
			get
			{
				// Loads only while the cache is empty and the id is set. A failed Load leaves the
				// cache null, so the next read tries again.
				if (_orderTemplate == null && !BusinessId.NullId(OrderTemplateId))
				{
					_orderTemplate = BusinessRegistry.Factory.CreateOrderTemplate();
					if (!_orderTemplate.Load(OrderTemplateId))
						_orderTemplate = null;
				}
				return _orderTemplate;
			}
			set
			{
				_orderTemplate = value;
				// Keeps OrderTemplateId in step with the assigned object; assigning null clears
				// the id.
				if (_orderTemplate != null) 
					OrderTemplateId = BusinessId.Copy(_orderTemplate.Id);
				else
					OrderTemplateId = null;
			}
		}

		public Location ShipToLocation
		{
			get
			{
				// Same lazy load as OrderTemplate: failed loads are not cached and are retried on
				// the next read.
				if (_shiptoLocation == null && !BusinessId.NullId(ShipToId))
				{
					_shiptoLocation = BusinessRegistry.Factory.CreateLocation();
					if (!_shiptoLocation.Load(ShipToId))
						_shiptoLocation = null;
				}
				return _shiptoLocation;
			}
			set
			{
				_shiptoLocation = value;
				// The id is derived only while ShipToId is null. If it is already set, only the
				// object is replaced and ShipToId keeps its old value.
				if (ShipToId == null)
				{
					if (_shiptoLocation != null && !BusinessId.NullId(_shiptoLocation.Id))
					{
						ShipToId = _shiptoLocation.Id;
						return;
					}

					if (_shiptoLocation == null)
						return;

					// The location has no Id of its own, so a stored match is looked up by
					// GarlavexId, or by GlobalId when there is no GarlavexId. When a match is
					// found it replaces the assigned object.
					GARLAVEX.Entities.Location location = BusinessRegistry.Factory.CreateLocation();
					if (!BusinessId.NullId(_shiptoLocation.GarlavexId))
					{
						if (location.LoadByGarlavexId(_shiptoLocation.GarlavexId))
							_shiptoLocation = location;
					}
					// only look up by Global-Id if the current location doesn't have an Garlavex-Id.
					else if (_shiptoLocation.GlobalId != null && location.LoadByGlobalId(_shiptoLocation.GlobalId))
						_shiptoLocation = location;

					// When no stored match was found and the assigned location has no Id, ShipToId
					// stays null.
					if (_shiptoLocation != null && !BusinessId.NullId(_shiptoLocation.Id))
						ShipToId = _shiptoLocation.Id;
				}
			}
		}

		/// <summary>
		/// Checks run in order: member present, card number present, expiration present, expiration
		/// format, month range, not yet expired. Returning normally means every check passed.
		/// </summary>
		public void ValidatePaymentMethod ()
		{
			// The explicit cast throws InvalidCastException when Member is set to something other
			// than a Customer.
			Customer customer = (Customer)Member;
			// A missing PartyId is reported as customer 0 in the exceptions.
			int customerId = PartyId == null ? 0 : PartyId.Value;

			if (customer == null)
			{
				throw new BusinessException("No customer is available for this membership.", typeof (Customer), customerId);
			}

			// A placeholder stands in for an empty or missing name in the error messages.
			string customerString = customer.Name == null || customer.Name.Value == null || customer.Name.Value.Length < 1 ?
				"{NoCustomer}" : customer.Name.Value;

			string errorMessage;

			if (customer.CreditCard == null || customer.CreditCard.Value == null || customer.CreditCard.Value.Length < 1)
			{
				errorMessage = String.Format("No credit card number is available for customer {0}!", customerString);
				throw new BusinessException(errorMessage, typeof (Customer), customerId);
			}

			if (customer.Expiration == null || customer.Expiration.Value == null || customer.Expiration.Value.Length < 1)
			{
				errorMessage = String.Format("No credit card expiration date is available for customer {0}!", customerString);
				throw new BusinessException(errorMessage, typeof (Customer), customerId);
			}

			string expiration = StrUtil.SafeString(customer.Expiration.Value);
			// should be exactly 4 digits for the expiration date
			string nonDigitsRemoved = StrUtil.RemoveNonDigits(expiration);

			// Comparing with the digits-only copy rejects any non-digit, and the length check
			// rejects anything other than four digits. For example, "12/27" becomes "1227", which
			// differs from the input, so it is rejected.
			if ((expiration == null) || (nonDigitsRemoved == null) || (expiration != nonDigitsRemoved) || (expiration.Length != 4))
			{
				errorMessage = String.Format("Credit card expiration of {0} should be exactly 4 digits for customer {1}!",
					expiration, customerString);
				throw new BusinessException(errorMessage, typeof (Customer), customerId);
			}

			// The expiration is MMYY. For "0327", the month is 3 and the year is 2000 plus 27.
			int yearShortForm = MiscUtils.ConvertInteger(expiration.Substring(2, 2));
			int year = 2000 + yearShortForm;

			int month = MiscUtils.ConvertInteger(expiration.Substring(0, 2));
			if (month < 1 || month > 12)
			{
				errorMessage = String.Format("Credit card expiration of {0} has no valid month for customer {1}!",
					expiration, customerString);
				throw new BusinessException(errorMessage, typeof (Customer), customerId);
			}
			// Only built after the month check, so the DateTime constructor never sees an
			// out-of-range month.
			DateTime expirationDate = new DateTime(year, month, 1);

			// The card is valid through the last day of its expiration month.
			if (DateTime.Today >= expirationDate.AddMonths(1))
			{
				// For "0327" the limit is the first day of month 4 of that year, and the card is
				// rejected from that day on.
				errorMessage = String.Format("Credit card expiration of {0} has expired for customer {1}!",
					expiration, customerString);
				throw new BusinessException(errorMessage, typeof (Customer), customerId);
			}
		}

		/// <summary>
		/// The base is told that this membership's group type is Club.
		/// </summary>
		public ClubMembership()
			: base(typeof(Club))
		{
		}

		/// <summary>
		/// club and member must not be null; their Ids are read directly.
		/// </summary>
		public ClubMembership(Club club, Customer member)
		: base(typeof(Club))
		{
			PartyId = member.Id;
			ClubId = club.Id;
			Member = member;
			this.Club = club;
		}

		/// <summary>
		/// Only the ids are set; Member and Club are left null.
		/// </summary>
		public ClubMembership(int clubId, int customerId)
		: base(typeof(Club))
		{
			PartyId = new BusinessId(customerId);
			ClubId = new BusinessId(clubId);
			Member = null;
			this.Club = null;

		}
	} // public class ClubMembership : Membership
} // namespace GARLAVEX.Entities
