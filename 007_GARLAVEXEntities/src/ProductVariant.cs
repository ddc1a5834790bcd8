/*
 * ProductVariant is one combination of up to three string values for a product class and a
 * product. It refers to both by remote ids and by Garlavex ids. NumDimensions is always computed
 * from the stored values. The constructors all chain to the one that takes the two remote ids, and
 * none of them sets the Garlavex ids.
 */
using System;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities {
	/// <summary>
	/// Declares dependencies on the two Garlavex id properties, typed as int.
	/// </summary>
	[DependsOnEntity(typeof(int), "ProductClassGarlavexId")]
	[DependsOnEntity(typeof(int), "ProductGarlavexId")]
	public class ProductVariant : Entity {
		#region fields

		private int _numDimensions;
		private int _productClassRemoteId;
		private int _productClassGarlavexId;
		private int _productRemoteId;
		private int _productGarlavexId;
		private ObjectCollection _variantValues;

		#endregion fields

        #region public properties
		public int ProductClassRemoteId {
			get { return _productClassRemoteId; }
			set { _productClassRemoteId = value; }
		}
		public int ProductClassGarlavexId {
			get { return _productClassGarlavexId; }
			set { _productClassGarlavexId = value; }
		}
		public int ProductRemoteId {
			get { return _productRemoteId; }
			set { _productRemoteId = value; }
		}
		public int ProductGarlavexId {
			get { return _productGarlavexId; }
			set { _productGarlavexId = value; } 
		}				
		/// <summary>
		/// Returns the 1-based position of the last non-empty value, not the number of non-empty
		/// values. For example, ["a", "", "c"] gives 3, ["", "b", null] gives 2, and a null or
		/// empty collection gives 0. The foreach casts every element to string.
		/// </summary>
		public static int CountDimensions (ObjectCollection collection)
		{
			if (collection != null && collection.Count >= 1 && collection.Objects != null) {
				int count = 0;
				int tracker = 1;
				object[] vals = (object [])collection.Objects;
				foreach(string val in vals) {
					if (val != null && val.Length > 0) {
						count = tracker;
					}
					tracker++;
				}
				return count;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// The getter always recounts from the values. A value assigned here is stored in
		/// _numDimensions, which this getter does not read.
		/// </summary>
		public int NumDimensions {
			get { return CountDimensions(_variantValues); }
			set { _numDimensions = value; }
		}

		public ObjectCollection VariantValues {
			get { return _variantValues; }
			set { _variantValues = value; }
		}

		/// <summary>
		/// Unlike ProductClass, get returns null, not "", outside 0..Count-1 or for an unset slot.
		/// Set writes only indexes 0..2 and ignores the rest.
		/// </summary>
		public string this[int index] {
			get {
				if(_variantValues == null || index <0 || index >= _variantValues.Count) {
					return null;
				}
				object vstr = _variantValues[index];
				if(vstr == null) return null;
				return ((string)vstr);
			}
			set {
				if(_variantValues == null){
					_variantValues = new ObjectCollection();
				}
				if(index >= 0 && index < 3 ){
					_variantValues[index] = (object) value;
				}
			}
		}

		public string Value1 {
			get { return this[0]; }
			set { this[0] = value; }
		}
		public string Value2 {
			get { return this[1]; }
			set { this[1] = value; }
		}
		public string Value3 {
			get { return this[2]; }
			set { this[2] = value; }
		}

		#endregion public properties

		#region public methods

		/// <summary>
		/// Only the remote ids are copied. The Garlavex ids of the target stay as they were.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo) {
			base.DataSyncCopyTo(entityTo);
			ProductVariant o = entityTo as ProductVariant;
			if(o != null) {
				o.ProductRemoteId = ProductRemoteId;
				o.ProductClassRemoteId = ProductClassRemoteId;
			}
		}

		#endregion public methods

		public ProductVariant() 
			:this(0,0)
		{
		}

		/// <summary>
		/// A null class, a null product or a null Id maps to remote id 0.
		/// </summary>
		public ProductVariant(ProductClass productClass, Product product)
			: this(
				(productClass == null || productClass.Id == null ? 0 : productClass.Id.Value)
				,
				(product == null || product.Id == null ? 0 : product.Id.Value)
			)
		{
		}
		/// <summary>
		/// The Garlavex ids stay 0 here, and the values collection starts empty.
		/// </summary>
		public ProductVariant(int productClassId, int productId) {
			_productClassRemoteId = productClassId;
			_productRemoteId = productId;
			_variantValues = new ObjectCollection();
		}

	}
}
