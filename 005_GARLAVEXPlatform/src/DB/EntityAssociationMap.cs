/*
 * Holds one association mapping and derives the integer lock value that identifies an associated
 * entity. The EntityMapper getter resolves the mapper lazily from the mapper name on first read
 * and caches it, unless a mapper was passed in or set directly. GetLockValue reads either the
 * entity's Id or a named property.
 */
using System;
using System.Xml.Serialization;

using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Platform.DB
{
	public class EntityAssociationMap
	{
		public const string DefaultAssociationLock = "Id";

		private string	_mapperName;
		private DBEntityMapper	_entityMapper;
		public 	string	LockProperty;
		public 	string	IdProperty;
		public 	string	IndexProperty;
		public 	string	PropertyName;

		public DBEntityMapper EntityMapper
		{
			get {
				if (this._entityMapper == null)
				{
					// Only used by ObjectMapper, so assume Object + Mapper
					int nPos = this._mapperName.IndexOf("Mapper");
					// IndexOf returns -1 when "Mapper" is absent and 0 when the name starts with
					// it; both cases throw. Example: "OrderMapper" gives nPos 5 and entity type
					// "Order".
					if (nPos > 0)
					{
						string strType = this._mapperName.Substring(0, nPos);
						this._entityMapper = GlobalRegistry.Factory.CreateEntity(strType).EntityMapper;
					}
					else
					{
						throw new Exception("EntityAssociationMap - Entity Association map should be named EntityName + 'Mapper'");
					}
				}

				return this._entityMapper;
			}
			set {
				this._entityMapper = value;
			}
		}


		/// <summary>
		/// A null entity and an entity with a null Id both yield 0.
		/// </summary>
		public int GetLockValue(Entity entity)
		{
			if (entity == null)
			{
				return 0;
			}

			int lockValue;

			// For the default case just use the Entity's Id
			if (this.LockProperty == DefaultAssociationLock)
			{
				if (entity.Id != (BusinessId)null)
				{
					lockValue = entity.Id.Value;
				}
				else
				{
					lockValue = 0;
				}
			}
			else
			{
				// For a custom lock, we grab the property value
				lockValue = MiscUtils.ConvertInteger( entity.GetPropValue( this.LockProperty ));
			}

			return lockValue;
		}

		////////////////////////////
		//
		// Constructor
		//
		////////////////////////////////////
		public EntityAssociationMap(DBEntityMapper entityMapper, string lockProperty, string idProperty, string indexProperty, string propertyName)
			: this( null, entityMapper, lockProperty, idProperty, indexProperty, propertyName )
		{
		}

		public EntityAssociationMap(string mapperName, string lockProperty, string idProperty, string indexProperty, string propertyName)
			: this( mapperName, null, lockProperty, idProperty, indexProperty, propertyName )
		{
		}

		/// <summary>
		/// The two shorter constructors pass null for whichever of mapperName or entityMapper they
		/// lack.
		/// </summary>
		public EntityAssociationMap(string mapperName, DBEntityMapper entityMapper, string lockProperty, string idProperty, string indexProperty, string propertyName)
		{
			this._mapperName = mapperName;
			this._entityMapper = entityMapper;
			this.LockProperty = lockProperty;
			this.IdProperty = idProperty;
			this.IndexProperty = indexProperty;
			this.PropertyName = propertyName;
		}

	}

}
