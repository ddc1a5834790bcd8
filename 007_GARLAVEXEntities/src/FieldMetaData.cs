/*
 * Describes one display field for XML serialization. Each Business-typed value is marked
 * XmlIgnore, and XmlSerializer reaches it through a plain int or string wrapper that reads and
 * writes its Value. The constructor creates every wrapped object, so the wrappers work straight
 * after construction or deserialization.
 */
using System.Xml.Serialization;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class FieldMetaData : Entity
	{
        /// <summary>
        /// A new instance gets Customer as its state, and XmlSerializer writes the state under
        /// DisplayState by member name.
        /// </summary>
        public enum DisplayState {Customer, Never, Always}
		private BusinessId			fieldId;
		private BusinessString		label;
		private BusinessString		property;
		private DisplayState        displayState;
		private BusinessString		displayFormat;
		private BusinessString		cssClass;

		public FieldMetaData() : base()
		{
            fieldId         = new BusinessId();
			label			= new BusinessString();
			property		= new BusinessString();
			displayFormat	= new BusinessString();
            displayState    = DisplayState.Customer;
			cssClass		= new BusinessString();
		}

		/// <summary>
		/// During deserialization this writes into the existing FieldId object, so FieldId must not
		/// have been replaced with null first.
		/// </summary>
		[XmlElement("ID")]
		public int XmlSerializeFieldId
		{	
			get {return FieldId.Value;}				
            set {FieldId.Value = value;}
		}

		[XmlIgnore()]
        public BusinessId FieldId
		{
            get { return fieldId; }
            set { fieldId = value; }
		}

		[XmlElement("Label")]
		public string XmlSerializeLabel
		{	
			get { return Label.Value; }				
			set { Label.Value = value; }
		}

		[XmlIgnore()]
		public BusinessString Label
		{
			get { return label; }
			set { label = value; }
		}

		/// <summary>
		/// Unlike the other wrappers, this one goes to the field directly rather than through
		/// CssClass, with the same effect.
		/// </summary>
		[XmlElement("CssClass")]
		public string XmlSerializeClass
		{	
			get { return cssClass.Value; }				
			set { cssClass.Value = value; }
		}

		[XmlIgnore()]
		public BusinessString CssClass
		{
			get { return cssClass; }
			set { cssClass = value; }
		}
 
		[XmlElement("Format")]
		public string XmlSerializeFormat
		{	
			get { return displayFormat.Value; }				
			set { displayFormat.Value = value; }
		}

		[XmlIgnore()]
		public BusinessString Format
		{
			get { return displayFormat; }
			set { displayFormat = value; }
		}

		[XmlElement("Property")]
		public string XmlSerializeProperty
		{	
			get { return Property.Value; }				
			set { Property.Value = value; }
		}

		[XmlIgnore()]
		public BusinessString Property
		{
			get { return property; }
			set { property = value; }
		}

        [XmlElement("DisplayState")]
        public DisplayState State
        {
            get { return displayState; }
            set { displayState = value; }
        }
	}
}
