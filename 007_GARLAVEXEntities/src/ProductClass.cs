/*
 * ProductClass is a Product with up to three named dimension strings held in an ObjectCollection,
 * plus a component-price flag and a row timestamp. Reads of the dimensions are bounded by
 * NumDimensions, while writes are bounded by the fixed range 0–2. GetUpdated returns the later of
 * Updated and RowUpdated. Delete removes variants linked to this class and then runs Product's
 * Delete.
 */
using System;
using System.Collections;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;


namespace GARLAVEX.Entities {
    public class ProductClass : Product {

		#region fields
		private int    _numDimensions;
		private ObjectCollection _dimensions;
		private bool _useComponentPrice;
		private BusinessDateTime _rowUpdated;
		#endregion fields

		#region public properties
        public int NumDimensions {
            get { return _numDimensions; }
            set { _numDimensions = value; }
        }

        public ObjectCollection Dimensions {
            get { return _dimensions; }
            set { _dimensions = value; }
        }

        public bool UseComponentPrice{
            get { return _useComponentPrice; }
            set { _useComponentPrice = value; }
        }

        public BusinessDateTime RowUpdated {
            get { return _rowUpdated; }
            set { _rowUpdated = value; }
        }

        /// <summary>
        /// Get returns "" outside 0..NumDimensions-1, whereas set accepts 0..2 whatever
        /// NumDimensions is. Example: with NumDimensions 1, setting Dimension2 to "Red" stores the
        /// value, but Dimension2 still reads "". Writes outside 0..2 are dropped silently.
        /// </summary>
        public string this[int index] {
            get {
				if(_dimensions == null || index <0 || index >= _numDimensions) {
					return "";
				} else {
					return((string)_dimensions[index]);
				}
			}
            set {
				if(_dimensions == null){
					_dimensions = new ObjectCollection();
				}
				if(index >= 0 && index < 3 ){
					_dimensions[index] = (object) value;
				}
			}
		}

		public string Dimension1 {
			get { return this[0]; }
			set { this[0] = value; }
		}
		public string Dimension2 {
			get { return this[1]; }
			set { this[1] = value; }
		}
		public string Dimension3 {
			get { return this[2]; }
			set { this[2] = value; }
		}

		#endregion public properties

		#region public methods

        /// <summary>
        /// Both values null gives Timeline.NullDate. When the two are equal, Updated is returned.
        /// </summary>
        public override DateTime GetUpdated()
        {
			DateTime updatedDate = Timeline.NullDate;
			if(Updated == null) {
				if ( RowUpdated != null) {
					updatedDate = RowUpdated.Value;
				}
			} else {
				if( RowUpdated != null) {
					if(Updated.Value >= RowUpdated.Value) {
						updatedDate = Updated.Value;
					} else {
						updatedDate = RowUpdated.Value;
					}
				} else {
					updatedDate = Updated.Value;
				}
			}
			return updatedDate;
		}

		/// <summary>
		/// base.Delete is Product.Delete, so variants whose ProductRemoteId equals this same Id are
		/// deleted as well.
		/// </summary>
		public override void Delete(bool fMarkDeletedEntity) {
			ArrayList array = new ArrayList();
			ProductVariant productVariant = BusinessRegistry.Factory.CreateProductVariant();
			array = productVariant.Search("ProductClassRemoteId", Id.Value); 
			foreach (ProductVariant curProductVariant in array) {
				curProductVariant.Delete(fMarkDeletedEntity);
			}
			base.Delete(fMarkDeletedEntity);
		}

        public ProductClass() {
	    	_dimensions = new ObjectCollection ();
        }

        #endregion public methods
    }
}
