/*
 * Describes a single device at a site, linked to it by SiteId, with its kind, hardware, software,
 * operating system, status, operator and last check-in time.
 */
using System;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Platform.Entities
{
   /// <summary>
   /// SiteDevice entity; stores information about registers, handhelds, and workstations
   /// </summary>
   public class SiteDevice : Entity
   {
		/// <summary>
		/// Members start at 1, so a DeviceType left at its default of 0 matches none of them.
		/// </summary>
		public enum SiteDeviceType { Register = 1, Kiosk = 2, Handheld = 3 }
		
      /// <summary>
      /// Class Properties
      /// </summary>
      public override BusinessString Name { get { return _name; } set { _name = value; } }
      public BusinessId              SiteId { get { return _siteId; } set { _siteId = value; } }
      /// <summary>
      /// Kept as a plain int rather than SiteDeviceType; cast the enum to compare, e.g.
      /// (int)SiteDeviceType.Kiosk is 2.
      /// </summary>
      public int						    DeviceType { get { return _deviceType; } set { _deviceType = value; } }
		public BusinessString			 Hardware { get { return _hardware; } set { _hardware = value; }}
		public BusinessString          Software { get { return _software; } set { _software = value; } }
		public BusinessString          OperatingSystem { get { return _os; } set { _os = value; } }
		public BusinessString			 Status { get {return _status;} set {_status = value;} }
		public BusinessString			 Operator { get {return _operator;} set {_operator = value;} }
		public BusinessDateTime			 LastCheckin { get {return _lastCheckin;} set {_lastCheckin = value;} }
      /// <summary>
      /// Exposed as a public field, so unlike the members above it has no private backing member.
      /// </summary>
      public BusinessId              ExternalId;


      private BusinessString         _name;
      private BusinessId             _siteId;
		private int						     _deviceType;
		private BusinessString			  _hardware;
      private BusinessString         _software;
		private BusinessString			  _os;
		private BusinessString			  _operator;
		private BusinessString			  _status;
		private BusinessDateTime	     _lastCheckin;
   }
}
