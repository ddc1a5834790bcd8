/*
 * Describes one site as get/set properties over private fields: its subscriber and store ids,
 * name, address, phone and fax, application server name and URL, and its devices.
 */
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Platform.Entities
{
	/// <summary>
	/// Summary description for Site.
	/// </summary>
	public class Site : Entity
	{
		/// <summary>
		/// Class Properties
		/// </summary>
		public BusinessId SubscriberId 
		{ 
			get { return _subscriberId; }
			set { _subscriberId = value; }
		}

		/// <summary>
		/// Overrides Entity.Name so the value is kept in this class's own _name field.
		/// </summary>
		public override BusinessString Name  
		{ 
			get { return _name; }
			set 
			{
				_name = value;
			}
		}

		public BusinessId StoreId  
		{ 
			get { return _storeId; }
			set { _storeId = value; }
		}

		public Address Address  
		{ 
			get { return _address; }
			set { _address = value; }
		}

		public Phone          Phone         {get {return _phone;} set {_phone = value;}}
		public Phone          Fax           {get {return _fax;}   set {_fax = value;}}

		public BusinessString AppServerName {get {return _appServerName;} set {_appServerName = value;}}
		public BusinessString AppServerURL	{get {return _appServerURL;}  set {_appServerURL = value;}}
		/// <summary>
		/// The getter hands back the stored array itself, so changing an element through it changes
		/// the site's devices; setting replaces the whole array.
		/// </summary>
		public SiteDevice[]	 Devices		  {get {return _devices;}        set {_devices = value;}}


		/// <summary>
		/// Private members
		/// </summary>
		private BusinessId     _subscriberId;
		private BusinessId     _storeId;
		private BusinessString _name;
		private Address        _address;
		private Phone          _phone;
		private Phone          _fax;
		private BusinessString _appServerName;
		private BusinessString _appServerURL;
		private SiteDevice[]   _devices;
	}
}
