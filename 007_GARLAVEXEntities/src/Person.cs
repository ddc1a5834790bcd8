using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Info about an Business contact or customer contact.
	/// </summary>
	public class Person : Party
	{
		#region BusinessObject 

		private BusinessString _name;
		private BusinessString _firstName;
		private BusinessString _lastName;
		private BusinessString _companyName; 

		/// <summary>
		/// A combined name of the contact's first and last name.
		/// Setting this property will parse the name and set the First and Last name individualy.
		/// Reading the property will return a string built of the First and Last name.
		/// </summary>
		public override BusinessString Name
		{
			// Setting the name splits it into first and last names, so a later read rebuilds it
			// and may not match the text set.
			set
			{
				_name = value;
				StrUtil.SplitFullName(value, out _firstName, out _lastName);
			}
			get
			{
				// The cached name is rebuilt from first and last names on every read, so edits to
				// either show up at once.
				_name = StrUtil.CreateFullName(_firstName, _lastName);
				return _name;
			}
		}

		/// <summary>
		/// The contact person's or persons' first name
		/// </summary>
		[XmlElement(typeof(string))]
		public BusinessString FirstName
		{
			set{ _firstName = value;}
			get{ return _firstName;}
		}

		/// <summary>
		/// The contact person's or persons' last name
		/// </summary>
		[XmlElement(typeof(string))]
		public BusinessString LastName
		{
			set{ _lastName = value;}
			get{ return _lastName;}
		}

		/// <summary>
		/// The contact person's or persons' company name
		/// </summary>
		[XmlElement(typeof(string))]
		public BusinessString CompanyName
		{
			set{ _companyName = value;}
			get{ return _companyName;}
		}

		/// <summary>
		/// Returns a copy of this object in a simplified form that is common to all parties (Person, Customer, etc.)
		/// </summary>
		public PartySummary PersonSummary
		{
			// Each read builds a new detached summary; changes to it do not flow back to this
			// person.
			get
			{
				PartySummary person = new PartySummary(this);
				return person;
			}
		}
		
		#endregion //BusinessObject
	}
}
