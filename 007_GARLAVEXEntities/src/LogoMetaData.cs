/*
 * Describes a logo for XML serialization: a URL written as a string element, plus a width and
 * height that the constructor sets to 100 by 75. An XML document that leaves out Width or Height
 * therefore keeps those defaults.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class LogoMetaData : Entity
	{
		private BusinessString		_url;
		private const int DefaultWidth = 100;
		private const int DefaultHeight = 75;
		private int		_width;
		private int		_height;


		[XmlElement("URL")]
		public string XmlSerializeUrl
		{	
			get { return Url.Value; }				
			set { Url.Value = value; }
		}

		[XmlIgnore()]
		public BusinessString Url
		{
			get { return _url; }
			set { _url = value; }
		}

		[XmlElement("Width")]
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}


		[XmlElement("Height")]
		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}

		public LogoMetaData() : base()
		{
			_url			= new BusinessString();
			_width			= DefaultWidth;
			_height			= DefaultHeight;
		} 
	}
}
