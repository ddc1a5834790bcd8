/*
 * ProductSupplier links a product to a supplier and holds supplier-specific cost, tax rate, master
 * pack quantity, minimum order and reorder number. Each side is kept both as an id and as a lazily
 * loaded member object. The member setters fill in an id only while that id is still unset.
 */
using System;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;


namespace GARLAVEX.Entities {
    public class ProductSupplier : Entity
    {
        #region fields
        private BusinessId _productId, _supplierId;
        private Supplier   _supplierMember;
        private Product    _productMember;
        private BusinessMoney _cost;
        private double _taxRate;
        private int _masterPackQuantity;
        private double _minimumOrder;
        private BusinessString _reorderNumber;
		#endregion fields

		#region public properties

		/// <summary>
		/// The field is static and shared by every instance, set from the first EntityMapper that
		/// implements IProductSupplierQuery. The getter throws otherwise.
		/// </summary>
		static IProductSupplierQuery _query;
		public IProductSupplierQuery Query
		{
			get
			{
				if (_query==null)
				{
					_query = EntityMapper as IProductSupplierQuery;
				}
				if (_query==null)
				{
					string message = string.Format("Product Supplier type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return _query;
			}
		}


        public BusinessId ProductId {
            get { return _productId; }
            set { _productId = value; }
        }

        public BusinessId SupplierId {
            get { return _supplierId; }
            set { _supplierId = value; }
        }

        public BusinessMoney Cost {
            get { return _cost; }
            set { _cost = value; }
        }

        public double TaxRate {
            get { return _taxRate; }
            set { _taxRate = value; }
        }

        public int MasterPackQuantity {
			get { return _masterPackQuantity; }
			set { _masterPackQuantity = value; }
		}
            
		public double MinimumOrder {
			get { return _minimumOrder; }
			set { _minimumOrder = value; }
		}
            
		public BusinessString ReorderNumber {
			get { return _reorderNumber; }
			set { _reorderNumber = value; }
		}

        #endregion public properties

        #region public methods

        /// <summary>
        /// The getter loads the product once through the factory. If Load fails it returns null and
        /// tries again on the next read. The setter never overwrites an existing ProductId, so
        /// assigning a different product leaves the old id in place.
        /// </summary>
        public Product ProductMember {
            get {
                if(_productMember == null && _productId != null) {
                    Product p = BusinessRegistry.Factory.CreateProduct();
                    if(p.Load(_productId)) {
                        _productMember = ( Product ) p;
                    }
                }
                return _productMember;
            }
            set {
                _productMember = value;
                // The id is taken only from a member that already has an Id, such as one that has
                // been stored.
                if(ProductId == null && _productMember != null && _productMember.Id != null) {
                    ProductId = _productMember.Id;
                }
            }
        }

        /// <summary>
        /// This works like ProductMember. A failed load retries on the next read, and an existing
        /// SupplierId is kept when a different supplier is assigned.
        /// </summary>
        public Supplier SupplierMember {
            get {
                if( _supplierMember == null && _supplierId != null ) {
                    Supplier s = BusinessRegistry.Factory.CreateSupplier();
                    if(s.Load(_supplierId)) {
                        _supplierMember = ( Supplier ) s;
                    }
                }
                return _supplierMember;
            }
            set {
                _supplierMember = value;
                if(SupplierId == null && _supplierMember != null && _supplierMember.Id != null) {
                    SupplierId = _supplierMember.Id;
                }
            }
        }

        #endregion public methods

    }
}
