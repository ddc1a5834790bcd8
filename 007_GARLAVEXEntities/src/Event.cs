/*
 * Represents an event as a group with a folder and start and end times. RSVPs is the base
 * Memberships collection under another name, so setting either replaces both.
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary description for Event.
	/// </summary>
	public class Event : Group
	{
		// private Properties
		private BusinessString _folder;
		private BusinessDateTime _startTime;
		private BusinessDateTime _endTime;

		public BusinessString Folder 
		{
			get {return _folder;}
			set {_folder = value;}
		}
		
		public BusinessDateTime StartTime 
		{
			get {return _startTime;}
			set {_startTime = value;}
		}

		public BusinessDateTime EndTime  
		{
			get {return _endTime;}
			set {_endTime = value;}
		}

		// public properties
		public EntityCollection RSVPs
		{
			get
			{
				return Memberships;
			}
			set
			{
				Memberships = value;
			}
		}	
		
	}
}
