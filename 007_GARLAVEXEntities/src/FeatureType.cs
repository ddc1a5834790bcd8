using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	///  Describes a feature/attribute of a product/category 
	///  <see cref="Feature"/>
	/// </summary>
	public class FeatureType : Entity
	{
		private BusinessString _name;
		private BusinessString _description;
		private bool _isMandatory;
		/// <summary>
		/// Not created in the constructor, so Values stays null until assigned.
		/// </summary>
		private ObjectCollection _values;
		

		/// <summary>
		/// The name of the type
		/// </summary>
		override public BusinessString Name
		{
			set{ _name = value;}
			get{ return _name;}
		}

		/// <summary>
		/// Describes the feature type
		/// </summary>
		public BusinessString Description
		{
			set{ _description = value;}
			get{ return _description;}
		}

		/// <summary>
		/// Describes whether value for this type is required when adding products or categories
		/// </summary>
		public bool IsMandatory
		{
			set{ _isMandatory = value;}
			get{ return _isMandatory;}
		}

		/// <summary>
		/// Gets and sets the collection of application defined translation values 
		///	for the type. For example, a type of "Size" can contain values such as
		/// Small, Medium, and Large.
		/// </summary>
		public ObjectCollection Values
		{
			set{ _values = value;}
			get{ return _values;}
		}
		

		/// <summary>
		/// Sets the default values for the optional fields of the <c>FeatureType</c> object.
		/// </summary>
		public FeatureType()
		{
			// Optional unless set, so new feature types do not demand a value.
			_isMandatory = false;
		}
	}
}
