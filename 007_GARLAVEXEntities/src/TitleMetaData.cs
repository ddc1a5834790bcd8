/*
 * Carries one Property value for a title during XML serialization. It is written as a Property
 * string element backed by the BusinessString that the constructor creates.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class TitleMetaData : Entity
	{
		private BusinessString		_property;

		[XmlElement("Property")]
		public string XmlSerializeProperty
		{	
			get { return Property.Value; }				
			set { Property.Value = value; }
		}

		[XmlIgnore()]
		public BusinessString Property
		{
			get { return _property; }
			set { _property = value; }
		}

		public TitleMetaData() : base()
		{
			_property		= new BusinessString();
		}

	}
}
