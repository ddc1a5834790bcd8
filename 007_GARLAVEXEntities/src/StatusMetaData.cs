/*
 * Gathers a title, an array of field descriptions and a logo into an XML type named
 * StatusMetaData, with the fields written as Field elements inside a Fields element. Nothing is
 * created up front, so each part stays null until it is assigned or deserialized.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	[XmlTypeAttribute("StatusMetaData")]
	public class StatusMetaData : Entity
	{
		private TitleMetaData		_titleMetaData;
		private FieldMetaData[]		_rgFieldMetaData;
		private LogoMetaData		_logoMetaData;

		[XmlElement("Title")]
		public TitleMetaData Title
		{
			get { return _titleMetaData; }
			set { _titleMetaData = value; }
		}

		[XmlArray("Fields")]
		[XmlArrayItem("Field")]
		public FieldMetaData[] FieldMetaDataArray
		{
			get { return _rgFieldMetaData; }
			set { _rgFieldMetaData = value; }
		}

		[XmlElement("Logo")]
		public LogoMetaData Logo
		{
			get { return _logoMetaData; }
			set { _logoMetaData = value; }
		}

	}
}
