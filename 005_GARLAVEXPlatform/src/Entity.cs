namespace GARLAVEX.Platform {
	using System;
	using System.Xml.Serialization;
	using System.Reflection;
	using GARLAVEX.Platform.DB;
	using System.Collections;
	using System.Data;
	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform.Entities;

	public abstract class Entity : BusinessObject {

		#region Private Members
		private const string EmptyContext = "{NoContext}";
		private const string NamespaceSeparator = ".";
		private BusinessId _id;
		private BusinessId _garlavexId;
		private BusinessString _globalId;
		private BusinessDateTime _updated;
		private BusinessDateTime _centralSync;
		private BusinessDateTime _created;
		#endregion

		#region Public Properties

		[XmlIgnoreAttribute]
		public DBEntityMapper EntityMapper {
			get {
				if (_dbEntityMapper == null) {
					// Created lazily, with the application factory tried first and a default
					// mapper used when it returns null.
					_dbEntityMapper = GlobalRegistry.AppConnector.EntityMapperFactory(this.GetType());
					if (_dbEntityMapper == null) {
						_dbEntityMapper = new DBEntityMapper(this.GetType());
					}
				}

				return _dbEntityMapper;
			}
			set {
				_dbEntityMapper = value;
			}
		}


		#region Property Namespace Utils
		protected string PropNamespaceBegin(ref string property) {
			if (property == null) return null;
			string prefix;
			string suffix;
			this.SplitNamespace(property, out prefix, out suffix);
			// property keeps only the part before the first dot, and the return value is the rest,
			// or null when there is no dot.
			property = prefix;
			return suffix;
		}

		protected void PropNamespaceEnd(string NamespaceTraverse, string propName, ref object propValue) {
			if (NamespaceTraverse != null && propValue != null) {
                Entity subEntity = propValue as Entity;
				if (subEntity != null) {
					// The rest of the path is resolved on the sub-entity, which may recurse into
					// further dots.
					propValue = subEntity.GetPropValue(NamespaceTraverse);
				}
				else {
					// A dotted path through a value that is not an Entity is an error; a null
					// value passes through as null.
					throw new InvalidPropertyException("BusinessObject.PropNamespaceEnd()", null, this, propName);
				}
			}
		}

		protected void SplitNamespace(string property, out string prefix, out string suffix) {
			if (property == null) {
				prefix = null;
				suffix = null;
				return;
			}

			// Splits at the first dot only; for example "Customer.Address.City" gives prefix
			// "Customer" and suffix "Address.City".
			int ix = property.IndexOf(Entity.NamespaceSeparator);
			if (ix < 0) {
				prefix = property;
				suffix = null;
			}
			else {
				prefix = property.Substring(0, ix);
				suffix = property.Substring(ix + Entity.NamespaceSeparator.Length);
			}
		}

		public static bool IsNamespaceProperty(string property) {
			return property != null && property.IndexOf(Entity.NamespaceSeparator) >= 0;
		}

		protected bool IsSubEntityPropertyExist(string property) {
			if (property == null) return false;
			string prefix;
			string suffix;
			this.SplitNamespace(property, out prefix, out suffix);
			// GetPropValue throws if prefix names no public member.
			object subEntity = base.IsPropertyExist(prefix) ? GetPropValue(prefix) : null;
			Entity subEntityObj = subEntity as Entity;
			if (subEntityObj == null) {
				// A null or non-entity member passes when it exists as a property, and its suffix
				// goes unchecked.
				if (!base.IsPropertyExist(prefix)) {
					string warnMsg = String.Format("No Sub Entity '{0}' Found within Entity '{1}'!", prefix, this.EntityName);
					Logger.LogWarning(Logger.Logs.Entity, "Entity.IsSubEntityPropertyExist()", null, this, warnMsg);
					return false;
				}
			}
			else {
				if (!subEntityObj.IsPropertyExist(suffix)) {
					string warnMsg = String.Format("No Sub Entity Property Name '{0}' Found within Sub Entity '{1}' within Entity '{2}'!", suffix, prefix, this.EntityName);
					Logger.LogWarning(Logger.Logs.Entity, "Entity.IsSubEntityPropertyExist()", null, this, warnMsg);
					return false;
				}
			}
			return true;
		}
		#endregion


		public virtual BusinessId Id {
			get { return _id; }
			set { _id = value; }
		}

		public virtual BusinessId GarlavexId {
			get { return _garlavexId; }
			set { _garlavexId = value; }
		}

		public BusinessString GlobalId {
			get { return _globalId; }
			set { _globalId = value; }
		}

		/// <summary>
		/// Shares its backing field with GlobalId, so setting either changes both.
		/// </summary>
		public virtual BusinessString DomainId
		{
			get { return _globalId; }
			set { _globalId = value; }
		}

		/// <summary>
		/// Will return the GlobalId as the Domain Id (unless a derived class overrides value)
		/// </summary>
		public virtual string DomainIdPropName
		{
			get { return "GlobalId"; }
		}

		public void SetNewGlobalId() {
			// The format is "site.id", for example site 3 and id 42 give "3.42"; this throws if Id
			// is null.
			this.GlobalId = new BusinessString(String.Format("{0}.{1}", GlobalRegistry.MachineConfig.SiteId.ToString(), (this.Id.Value).ToString()));
		}

		public BusinessDateTime Updated {
			get { return _updated; }
			set { _updated = value; }
		}

		public BusinessDateTime CentralSync {
			get { return _centralSync; }
			set { _centralSync = value; }
		}

		public BusinessDateTime Created
		{
			get { return _created; }
			set { _created = value; }
		}
		#endregion

		#region Constructors
		public Entity() : base() { }
		#endregion

		#region Entity Implementation Details

		/// <summary>
		/// Returns Simple Name ONLY
		/// </summary>
		public virtual string EntityName {
			get { return this.GetType().Name; }
		}

		public string EntityContext {
			get {
				// Name is null in this base class, so unless a subclass overrides it the result is
				// "{TypeName}".
				string Name = (string) this.Name;
				string ClassName = this.EntityName;
				string str;
				if (Name == null || Name.Length < 1) {
					// Ex: {Item}
					str = String.Format("{0}{1}{2}", "{", ClassName, "}");
				}
				else {
					// Ex: Item 'Table'
					str = String.Format("{0} '{1}'", ClassName, Name);
				}
				return str;
			}
		}

		public virtual BusinessString Name {
			get { return null; }
			set {}
		}

		public bool IsPropDirty(string propName) {
			// Always returns true, whatever property is asked about.
			return true;
		}

		public virtual bool Load(BusinessId id) {
			if (id == null) {
				throw new System.ArgumentNullException("id");
			}
			// Returns whether the mapper found a row; a null id throws before the mapper is
			// reached.
			return this.EntityMapper.Load(this, id.Value);
		}
        /// <summary>
        /// verify that the entity has a valid global id. if it does not, set one
        /// </summary>
	    public void VerifyGlobalId()
	    {
	        if (BusinessString.IsNullOrEmpty(GlobalId))
	        {
				// Depends on the mapper's Save to assign the GlobalId.
				Save();                
	        }
	    }

		public virtual bool LoadByGarlavexId(BusinessId id) {
			if (id == null) {
				throw new System.ArgumentNullException("id");
			}
			return this.EntityMapper.LoadByGarlavexId(this, id.Value);
		}

		public virtual bool LoadByExternalId(string searchProperty, string idString) {
			return this.EntityMapper.LoadByExternalId(this, searchProperty, idString);
		}

		public virtual bool LoadByGlobalId(BusinessString globalId) {
			// Goes through the external-id lookup on the "GlobalId" property.
			return this.EntityMapper.LoadByExternalId(this, "GlobalId", (string)globalId);
		}

		public bool LoadByDomainId(string domainId)
		{
			// Subclasses that override DomainIdPropName change which column is searched.
			return this.EntityMapper.LoadByExternalId(this, this.DomainIdPropName, domainId);
		}

		public bool LoadByExternalId(string searchProperty, int id) {
			return this.EntityMapper.LoadByExternalId(this, searchProperty, id);
		}

		public virtual void Save() {
			// A plain save is not treated as a sync save.
			Save(false);
		}

		public virtual void Save(bool isEntitySync) {
			EntityMapper.Save(this, isEntitySync);
		}

		/// <remarks>Calls Delte(true) that inserts an entry into the DeletedEntity table</remarks>
		public virtual void Delete() {
			// By default a deletion record is written for sync.
			Delete(true);
		}

		/// <remarks>If the calling object being deleted is the base class for the li'l entity being deleted AND
		/// defines it self as a DomainEntity, you should pass in false to avoid double entries in the DeletedEntity
		/// table</remarks>
		public virtual void Delete(bool fMarkDeletedEntity) {
			this.EntityMapper.DeleteEntity(this, fMarkDeletedEntity);
		}

		/// <remarks>Normally this function is only called within entityMapper.DeleteEntity()
		/// however the caller may fetch a stale object and need to redelete itself prior
		/// to instantiating an entityMapper and calling Save()</remarks>
		public virtual void MarkDeleted() {
			// Only entities with a GarlavexId get a deletion record.
			if (!BusinessId.NullId(GarlavexId)) {
				DeletedEntity deletedEntity = DeletedEntity.CreateFromEntity(this);
				deletedEntity.Save();
			}
		}

		public virtual void CentralDelete() {
			// Deletes without writing a deletion record.
			Delete(false);
		}

		public virtual bool LoadAssociations(bool loadSubTree, bool fCheckDependentEntities) {
			// EntityMapper never returns null, so the null check here never takes effect.
			return (EntityMapper == null ? false : EntityMapper.LoadAssociations(this, loadSubTree, fCheckDependentEntities));
		}

		public virtual bool LoadAssociations() {
			return (EntityMapper == null ? false : EntityMapper.LoadAssociations(this, true, false));
		}

		public virtual bool LoadAssociations(bool loadSubTree) {
			return (EntityMapper == null ? false : EntityMapper.LoadAssociations(this, loadSubTree, false));
		}

		public virtual void DeleteAssociations(bool fMarkDeletedEntity) {
			if (EntityMapper != null) {
				EntityMapper.DeleteAssociations(this, fMarkDeletedEntity);
			}
		}

		public virtual void DeleteAssociations() {
			if (EntityMapper != null) {
				EntityMapper.DeleteAssociations(this, true);
			}
		}

		public virtual void SaveAssociations() {
			if (EntityMapper != null) {
				EntityMapper.SaveAssociations(this, false);
			}
		}

		public virtual void SaveAssociations(bool isEntitySync) {
			if (EntityMapper != null) {
				EntityMapper.SaveAssociations(this, isEntitySync);
			}
		}

		public virtual DataSet Search(string[] properties, string orderProperty) {
			return EntityMapper.Search(properties, orderProperty);
		}

		public virtual ArrayList Search(string searchProperty, object searchValue) {
			return EntityMapper.Search(searchProperty, searchValue);
		}

		public virtual ArrayList Search(string searchProperty, object searchValue, string orderProperty) {
			return EntityMapper.Search(searchProperty, searchValue, orderProperty);
		}

		public virtual DataSet Search(string searchProperty, object searchValue, string[] properties, string orderProperty) {
			return EntityMapper.Search(searchProperty, searchValue, properties, orderProperty);
		}


		public ArrayList GetAll() {
			return EntityMapper.GetAll();
		}

		public ArrayList GetAll(string orderProperty) {
			return EntityMapper.GetAll(orderProperty);
		}

		public DataSet GetAll(string[] properties) {
			return EntityMapper.GetAll(properties);
		}
		
		public DataSet GetAll(string[] properties, string orderProperty) {
			return EntityMapper.GetAll(properties, orderProperty);
		}

		public int GetCount(string searchProperty, object searchValue) {
			return EntityMapper.GetCount(searchProperty, searchValue);
		}

		public virtual void DataSyncCopyTo(Entity entityTo) {
			// Id is shared by reference, while GlobalId is copied.
			entityTo.Id = this.Id;
			entityTo.GlobalId = BusinessString.Copy(this.GlobalId);
		}

		public virtual DateTime GetUpdated() {
			DateTime updated = Timeline.NullDate;
			// A null Updated is returned as NullDate.
			if (Updated != null) {
				updated = Updated.Value;
			}
			return updated;
		}

		// Rules for when an entity is considered synchronized
		// 1. A non-central entity does not depend on other entities but the
		//    central database,
		// 2. A central entity considers its non-central dependant entities
		//    to be synchronized when their GarlavexId references both exist.
		// 3. A synchronized enity that isn't destined for another site 
		//    will not be exported.

		public bool DependentEntitiesOk() {
			bool fEntitiesOk = true;
			ArrayList deps = GetDependsOnEntityIds();
			foreach (int depId in deps) {
				// Any zero or negative id counts as an unsynced dependency, and an empty list
				// passes.
				if (depId <= 0) {
					fEntitiesOk = false;
					break;
				}
			}
			return fEntitiesOk;
		}

		#region Entity meta data loading
		private DBEntityMapper _dbEntityMapper = null;
		
		// Rules for adding dependant entities:
		// 1. Objects with a BusinessId referencing another entity type MUST have a 
		//    DependsOnEntityAttribute containing the property path of the dependant
		//    entity.  For entities dependant on the central database optionally
		//    specify the property name as SiteGarlavexIdPropName.
		// 2. Obtain a dependant entity's garlavex id using the DependsOnEntityAttribute's
		//    PropertyName property, even for sub entities:
		// 
		// Ex:
		// [DependsOnEntityAttribute(typeof(Customer), "Customer.Id", Required=true)]
		// [DependsOnEntityAttribute(typeof(Vendor), "Vendor.Id")]
		// [DependsOnEntityAttribute(typeof(int), SiteGarlavexIdPropName)]
		// 
		// int e_Customer = (int) this.GetPropValue(aCustomerAttr.PropertyName);
		// int e_Vendor = (int) this.GetPropValue(aVendorAttr.PropertyName);
		//
		// NOTE: The entities themselves are only required if saving them is not
		//       an optional operation.
		//
		private bool _fMetaDataLoaded = false;
		/// <summary>
		/// Filled once per instance by LoadEntityMetaData.
		/// </summary>
		private DependsOnEntityAttribute[] _dependsOnAttr = null;
		
		public ArrayList GetDependsOnEntityIds() {
			ArrayList entityList = new ArrayList();
			LoadEntityMetaData();
			Entity subEntity;
			int subEntityRefId;
			foreach (DependsOnEntityAttribute depAttr in this._dependsOnAttr) {
				subEntityRefId = 0;
				// When ParentType is int, the property path yields the id directly and must unbox
				// to int.
				if (depAttr.ParentType == typeof(int)) {
					subEntityRefId = (int) GetPropValue(depAttr.PropertyName);
					entityList.Add(subEntityRefId);
				}
				else {
					subEntity = (Entity) GetPropValue(depAttr.PropertyName);
					if (subEntity != null) {
						// A null sub-entity is skipped even if Required; a required one without a
						// GarlavexId adds 0, which then fails DependentEntitiesOk.
						if (!BusinessId.NullId(subEntity.GarlavexId) || depAttr.Required) {
							if (!BusinessId.NullId(subEntity.GarlavexId)) {
								subEntityRefId = subEntity.GarlavexId.Value;
							}
							entityList.Add(subEntityRefId);
}
					}
				}
			}
			return entityList;
		}
		#endregion

		/// <summary>
		/// // Separate into an entity name and property name so that
		/// we can validate whether it is targeted at this entity,
		/// however we assume the entity name in typical cases.
		/// </summary>
		public object GetNamespaceProperty(string property) {
			string entityName;
			string propName;
			this.SplitNamespace(property, out entityName, out propName);
			// Returns null when the prefix is not this entity's simple type name, or when there is
			// no dot.
			if (entityName != this.EntityName) {
				return null;
			}
			return this.GetPropValue(propName);
		}

		public override object GetPropValue(string propName) {
			// Only the first segment is read here; the rest is resolved on the value returned.
			string propNamespaceRest = this.PropNamespaceBegin(ref propName);
			object propValue = base.GetPropValue(propName);
			if (propValue != null) {
				BusinessType bt = propValue as BusinessType;
				if (bt != null) {
					// Wrappers are unwrapped to their raw values, so a NullDate date reads as
					// null.
					propValue = bt.ObjectValue;
				}
			}
			PropNamespaceEnd(propNamespaceRest, propName, ref propValue);
			return propValue;
		}

		// CONTRACT: Explicitly only public properties are allowed to be set
		// (Note: base.SetPropValue() non-compatible with BusinessType-based objects
		// since Expressors don't (by design) know how to handle them...
		public override void SetPropValue(string propName, object propValue) {
			object[] args = new object[1];
			args[0] = propValue;
			object objValue;
			// Dotted paths are not split here, so a namespaced name fails this lookup and is only
			// logged.
			System.Type propType = this.GetPropType(propName);
			if (propType == null) {
				string PropNameOut = (propName == null || propName.Length < 1) ? "{NullPropName}" : propName;
				string msg = String.Format("Null Property Type for Property Name {0}!", PropNameOut);
				Logger.LogError(Logger.Logs.Entity, "Entity.SetPropValue", null, this, msg);
				return;
			}
			// Only wrappers up to two levels below BusinessType are detected, such as Email
			// through BusinessString; deeper subclasses take the plain path.
			if (propType.BaseType == typeof(BusinessType) || propType.BaseType.BaseType == typeof(BusinessType)) {
				objValue = base.GetPropValue(propName);
				if (objValue == null) {
					Type[] argTypes = new Type[0];
					// A missing wrapper is created with its parameterless constructor before the
					// value is set into it.
					ConstructorInfo c = propType.GetConstructor(argTypes);
					object[] argValues = new object[0];
					objValue = c.Invoke(argValues);
					base.SetPropValue(propName, objValue);
				}
				propType = ((BusinessType) objValue).DataType;
				if (propValue != null && propType != propValue.GetType()) {
					// Values are converted to the wrapper's DataType, for example an int to float
					// for a quantity.
					propValue = MiscUtils.ConvertType(propValue, propType);
				}
				((BusinessType) objValue).SetPropValue("Value", propValue);
			}
			else {
				if (propValue != null && propType != propValue.GetType()) {
					// Enums need their own conversion, since ConvertType is not used for them.
					if (propType.BaseType == typeof(System.Enum)) {
						propValue = MiscUtils.ConvertEnum(propValue, propType);
					}
					else {
						propValue = MiscUtils.ConvertType(propValue, propType);
					}
				}
				base.SetPropValue(propName, propValue);
			}
		}

		public override bool IsPropertyExist(string property) {
			if (IsNamespaceProperty(property)) {
				return IsSubEntityPropertyExist(property);
			}
			return base.IsPropertyExist(property);
		}

		/// <param name="property">May be namespace qualified.</param>
		public bool IsEntityProperty(string property) {
			if (IsNamespaceProperty(property)) {
				string entityName;
				string propName;
				this.SplitNamespace(property, out entityName, out propName);
				if (entityName != this.EntityName) {
					return false;
				}
				// The unqualified name is checked against this entity.
				return IsPropertyExist(propName);
			}
			return IsPropertyExist(property);
		}
		#endregion

		private void LoadEntityMetaData() {
			int attributeCnt;
			MemberInfo memberInfo;
			object[] attributes;
			// The lock is shared by all entities, while the loaded flag belongs to each instance.
			lock (typeof(Entity)) {
				if (!_fMetaDataLoaded) {
					memberInfo = this.GetType();
					// Inherited attributes are included.
					attributes = memberInfo.GetCustomAttributes(typeof(DependsOnEntityAttribute), true);
					attributeCnt = attributes.GetLength(0);
					if (attributeCnt > 0) {
						// An empty result is replaced by a new empty array so that the loop in
						// GetDependsOnEntityIds never sees null.
						this._dependsOnAttr = attributes as DependsOnEntityAttribute[];
					}
					else {
						this._dependsOnAttr = new DependsOnEntityAttribute[0];
					}
					this._fMetaDataLoaded = true;
				}
			}
		}

		public override string ToString() {
			// Falls back to the type name when Name is null.
			if (this.Name != (BusinessString)null)	return (string)this.Name;
			else return base.ToString();
		}
	}
}
