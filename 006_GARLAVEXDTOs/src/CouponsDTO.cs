/*
 * Serializes coupons under a Coupons root, one Coupon element each, and links each coupon to its
 * discount rule by sending RuleId as DiscountId.
 */
using GARLAVEX.Entities;
using GARLAVEX.Platform.Data;

namespace GARLAVEX.DTOs
{
	/// <summary>
	/// Name becomes Title, Limit becomes AwardLimit and CustomerLimit becomes OrderLimit.
	/// TimeFrame, StartDate and EndDate become TimeFrameType, TimeFrameStart and TimeFrameEnd, as
	/// in the DiscountRules layout.
	/// </summary>
	[DTOXmlNamespace,
	DTOXmlElement(null, null, null, "Coupons"),
	DTOXmlElement("Coupons", null, typeof(Coupon), "Coupon"),
	DTOXmlMap(typeof(Coupon), null, "GarlavexId", "Id"),
	DTOXmlMap(typeof(Coupon), null, "GlobalId", "RemoteId"),
	DTOXmlMap(typeof(Coupon), null, "RuleId", "DiscountId"),
	DTOXmlMap(typeof(Coupon), null, "Name", "Title"),
	DTOXmlMap(typeof(Coupon), null, "Code", "CouponCode"),
	DTOXmlMap(typeof(Coupon), null, "Description", "Description"),
	DTOXmlMap(typeof(Coupon), null, "Limit", "AwardLimit"),
	DTOXmlMap(typeof(Coupon), null, "CustomerLimit", "OrderLimit"),
	DTOXmlMap(typeof(Coupon), null, "TimeFrame", "TimeFrameType"),
	DTOXmlMap(typeof(Coupon), null, "StartDate", "TimeFrameStart"),
	DTOXmlMap(typeof(Coupon), null, "EndDate", "TimeFrameEnd"),
	DTOXmlMap(typeof(Coupon), null, "Updated", "RemoteSync"),
	DTOXmlMap(typeof(Coupon), null, "CentralSync", "CentralSync"),
	DTOXmlMap(typeof(Coupon), null, "Created", "Created"),
	DTOXmlMap(typeof(Coupon), null, "Status", "Status")]
	public class CouponsDTO : DTO { }
}
