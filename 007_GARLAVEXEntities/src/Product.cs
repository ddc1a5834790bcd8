/*
 * Product is a catalog entity. It holds a product's names, supplier and department ids, price,
 * cost, stock, weight, descriptions, tax and status. Status and Inactive share one field. The
 * Category getter builds a category lazily from the stored department ids, and the Category setter
 * writes those ids back from an assigned category, so the two directions must stay consistent.
 * GetPrice picks a price tier from the customer's level, raised to a floor. Delete removes the
 * product's variants before the product itself. DataSyncCopyTo copies a chosen set of fields to
 * another Product and then re-resolves that target's category.
 */
using System;
using System.Collections;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities {
	/// <summary>
	/// Declares the TaxGroup and Category entities this type depends on, each paired with the name
	/// of the property that holds it.
	/// </summary>
	[DependsOnEntity(typeof(TaxGroup), "TaxGroup")]
	[DependsOnEntity(typeof(Category), "Category")]
	public class Product : Entity
	{

        /// <summary>
        /// Status and Inactive both read and write this one field, so a new product starts active.
        /// </summary>
        private ProductStatus status = ProductStatus.Active;
        public  ProductStatus Status {
			get { return status; }
			set { status = value; }
		}

        public bool Inactive
        {
			// Inactive reads true only for ProductStatus.Inactive. Setting it to false forces
			// Active, which overwrites any other status value held.
			get { return ((status == ProductStatus.Inactive) ? true : false); }
			set { status = (value) ? ProductStatus.Inactive : ProductStatus.Active; }
		}

		#region fields
        /// <summary>
        /// _lookupCode backs both DomainId and LookupCode, so writing either one changes the other.
        /// </summary>
        private BusinessString _name, _lookupCode;
        private EntityCollection _aliases;
        private BusinessId _supplierId;
        private EntityCollection _productSuppliers;
        private BusinessId _departmentId, _deptCategoryId;
        private Category _category;
        private Price _price;
        private BusinessMoney _cost;
        private int _quantity;
        private bool _notDiscountable;
        private BusinessQuantity _weight;
        private bool _webItem;
        private BusinessString _description,
            _description2, _description3, _description4;
        private int _taxId;
        private TaxGroup _taxGroup;
        private EntityCollection _features;
        private UnitOfMeasure _uofm;
		#endregion fields

        #region public properties

		public override BusinessString Name {
            get { return _name; }
            set { _name = value; }
        }

		public override BusinessString DomainId {
			get { return _lookupCode; }
			set { _lookupCode = value; }
		}

		/// <summary>
		/// Reports the property name that exposes the domain id, matching LookupCode above.
		/// </summary>
		public override System.String DomainIdPropName {
			get { return "LookupCode"; }
		}

		public BusinessString LookupCode {
            get { return _lookupCode; }
            set { _lookupCode = value; }
        }

        public EntityCollection Aliases {
            get { return _aliases; }
            set { _aliases = value; }
        }

        public BusinessId SupplierId {
            get { return _supplierId; }
            set { _supplierId = value; }
        }

        public EntityCollection ProductSuppliers {
            get { return _productSuppliers; }
            set { _productSuppliers = value; }
        }

        public BusinessId DepartmentId {
			get { return _departmentId; }
            set { _departmentId = value; }
        }

        public BusinessId DeptCategoryId
        {
			get { return _deptCategoryId; }
            set { _deptCategoryId = value; }
        }

        public Category Category
        {
			// Resolves the category lazily. DeptCategoryId wins over DepartmentId. If the lookup
			// finds nothing, the result is a new category that only carries the copied id. If both
			// ids are null, this returns null, and because _category stays null the next read
			// tries again.
			get {
                if (_category == null) {
                    if (!BusinessId.NullId(_deptCategoryId)) {
                        _category = BusinessRegistry.Factory.CreateCategory();
                        // LoadByExternalId returning false means no stored category matched, so
                        // the new object is stamped with the id it was searched by.
                        if (!_category.LoadByExternalId("DeptCategoryId", _deptCategoryId.Value)) {
                            _category.DeptCategoryId = BusinessId.Copy(_deptCategoryId);
                        }
                    } else if (!BusinessId.NullId(_departmentId)) {
                        _category = BusinessRegistry.Factory.CreateCategory();
                        if (!_category.LoadByExternalId("DepartmentId", _departmentId.Value)) {
                            _category.DepartmentId = BusinessId.Copy(_departmentId);
                        }
                    }
                }
                return _category;
            }
            // A category with a nonzero DeptCategoryId takes the department id from its Parent. If
            // it has no parent, the category is still stored, but both ids keep their old values
            // and a warning is logged. A category with only a DepartmentId clears DeptCategoryId.
            // Assigning null clears only the cached category, so the next get rebuilds it from the
            // unchanged ids.
            set {
                _category = value;
                if (_category != null) {
					if (_category.DeptCategoryId != 0) {
                        if (_category.Parent != null) {
                            _departmentId = _category.Parent.DepartmentId;
                            _deptCategoryId = _category.DeptCategoryId;
                        } else {
                            Logger.LogWarning(Logger.Logs.WARN, "Product.Category - Category Parent not found.  Unable to reset Category. Product Id={0}, LookupCode={1}", GlobalId, LookupCode);
                        }
					} else if ( _category.DepartmentId != 0 ) {
                        _departmentId = _category.DepartmentId;
                        _deptCategoryId = null;
					}
                }
            }
        }

        public Price Price
        {
			get { return _price; }
            set { _price = value; }
        }

        public BusinessMoney Cost
        {
			get { return _cost; }
            set { _cost = value; }
        }

        public int Quantity {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public bool NotDiscountable {
            get { return _notDiscountable; }
            set { _notDiscountable = value; }
        }

        public BusinessQuantity Weight {
            get { return _weight; }
            set { _weight = value; }
        }

        public bool WebItem {
            get { return _webItem; }
            set { _webItem = value; }
        }

        public BusinessString Description {
            get { return _description; }
            set { _description = value; }
        }

        public BusinessString Description2 {
            get { return _description2; }
            set { _description2 = value; }
        }

        public BusinessString Description3 {
            get { return _description3; }
            set { _description3 = value; }
        }

        public BusinessString Description4 {
            get { return _description4; }
            set { _description4 = value; }
        }

        public int TaxId {
            get { return _taxId; }
            set { _taxId = value; }
        }

        public TaxGroup TaxGroup {
            get { return _taxGroup; }
            set { _taxGroup = value; }
        }

        private EntityCollection Features {
            get { return _features; }
            set { _features = value; }
        }
        private UnitOfMeasure UofM {
            get { return _uofm; }
            set { _uofm = value; }
        }

		/// <summary>
		/// These are public fields rather than properties. DataSyncCopyTo copies all four.
		/// </summary>
		public int                 ParentItem;
		public double              ParentQuantity;
		public double              TareWeightPercent;
		public short               BarcodeFormat;
        #endregion public properties

        #region public methods

        /// <summary>
        /// The customer's level is raised to minPriceLevel when lower. A tier is used only if it is
        /// non-null and greater than zero; otherwise the base price and PriceLevel.Base are
        /// returned. Example: customer Level1 with a minimum of Level2 uses Level2; if Level2 is 0,
        /// the result is Base. Price, Price.Base and customer must be non-null, because they are
        /// read before any check.
        /// </summary>
        public decimal GetPrice(Customer customer, PriceLevel minPriceLevel, out PriceLevel priceSource)
        {
            decimal price;

            PriceLevel priceLevel = customer.PriceLevel;
            priceSource = PriceLevel.Base;
            price = Price.Base.Value;

            // This comparison relies on the PriceLevel enum's numeric order.
            if (priceLevel < minPriceLevel)
            {
                priceLevel = minPriceLevel;
            }

            switch (priceLevel)
            {
                case PriceLevel.Base:
                    priceSource = PriceLevel.Base;
                    price = Price.Base.Value;
                    break;
                case PriceLevel.Level1:
                    if (Price.Level1 != null && Price.Level1.Value > 0)
                    {
                        priceSource = PriceLevel.Level1;
                        price = Price.Level1.Value;
                    }
                    break;
                case PriceLevel.Level2:
                    if (Price.Level2 != null && Price.Level2.Value > 0)
                    {
                        priceSource = PriceLevel.Level2;
                        price = Price.Level2.Value;
                    }
                    break;
                case PriceLevel.Level3:
                    if (Price.Level3 != null && Price.Level3.Value > 0)
                    {
                        priceSource = PriceLevel.Level3;
                        price = Price.Level3.Value;
                    }
                    break;
            }

            return price;
        }

		/// <summary>
		/// Finds the variants whose ProductRemoteId equals this Id, deletes each with the same
		/// flag, and only then deletes the product. Id must be non-null for the search.
		/// </summary>
		public override void Delete(bool fMarkDeletedEntity) {
				ArrayList array = new ArrayList();
				ProductVariant productVariant = BusinessRegistry.Factory.CreateProductVariant();
				array = productVariant.Search("ProductRemoteId", Id.Value);
				foreach (ProductVariant curProductVariant in array) {
					curProductVariant.Delete(fMarkDeletedEntity);
				}
				base.Delete(fMarkDeletedEntity);
			}

        /// <summary>
        /// Only the suppliers collection is created here. Aliases and Features start as null.
        /// </summary>
        public Product() {
			_productSuppliers = new EntityCollection ();
			_category = null;
        }

		/// <summary>
		/// The field is static, so every Product instance shares the query taken from the first
		/// instance whose EntityMapper implements IProductQuery. The getter throws while no such
		/// mapper has been seen.
		/// </summary>
		static IProductQuery _query;
		public IProductQuery Query
		{
			get
			{
				if (_query==null)
				{
					_query = EntityMapper as IProductQuery;
				}
				if (_query==null)
				{
					string message = string.Format("Product Query type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return _query;
			}
		}

        /// <summary>
        /// The base copy runs first. After that, only the fields below are copied explicitly, and
        /// the two ids are passed through BusinessId.Copy and BusinessMoney.Copy.
        /// </summary>
        public override void DataSyncCopyTo(Entity entityTo) {
            base.DataSyncCopyTo(entityTo);
            Product o = entityTo as Product;
            if (o != null) {
                o.SupplierId = BusinessId.Copy(SupplierId);
                o.Cost = BusinessMoney.Copy(Cost);
                o.TaxId = TaxId;
                o.ParentItem = ParentItem;
                o.ParentQuantity = ParentQuantity;
                o.TareWeightPercent = TareWeightPercent;
                o.BarcodeFormat = BarcodeFormat;
                o.Quantity = Quantity;

                //fetch the target's category again so that it holds the actual data from the
                //database.  This fetch and re-stash must occur after the data sync is complete.
                Category cat = o.Category;
                // If the reload succeeds, reassigning it goes through the setter and rewrites the
                // target's department ids from that category. Otherwise the setter runs with this
                // product's category, and then the explicit id copies overwrite whatever the
                // setter wrote.
                if (cat != null && cat.LoadByGarlavexId(cat.GarlavexId)) {
                    o.Category = cat;
                } else {
                    o.Category = this.Category;
                    o.DepartmentId = BusinessId.Copy(DepartmentId);
                    o.DeptCategoryId = BusinessId.Copy(DeptCategoryId);
                }
            }
        }
        #endregion public methods
    }
}
