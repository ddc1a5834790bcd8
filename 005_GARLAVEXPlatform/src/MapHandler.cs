/*
 * Gives mapping code get and set access to an entity's properties and to the mapped database
 * fields behind them, both taken from a ComponentHandler. Every accessor checks for a missing
 * handler, entity, mapper, property map or field. A missing piece makes getters return null and
 * setters do nothing, with no error raised.
 */
namespace GARLAVEX.Platform {
    public class MapHandler {
        #region Instance Variables
        private ComponentHandler _componentHandler;
        #endregion
        #region Properties
        /// <summary>
        /// Both flags are false when no handler was supplied; otherwise exactly one of them is
        /// true, depending on the handler's IsLoad().
        /// </summary>
        public bool IsLoad {
            get { return (_componentHandler != null && _componentHandler.IsLoad()); }
        }
        public bool IsSave {
            get { return (_componentHandler != null && !_componentHandler.IsLoad()); }
        }
        public Entity Entity {
            get {
                if (_componentHandler != null) {
                    return _componentHandler.Entity;
                }
                return null;
            }
        }
        public GARLAVEX.Platform.DB.DBEntityMapper Mapper {
            get {
                if (_componentHandler != null) {
                    return _componentHandler.Mapper;
                }
                return null;
            }
        }
        #endregion
        #region Functions
        #region Entity
        /// <summary>
        /// Reads through the handler's entity by property name. It returns null either when there
        /// is no entity or when the property's value is null.
        /// </summary>
        public object GetProperty(string propName) {
            object value = null;
            if (this.Entity != null) {
                value = this.Entity.GetPropValue(propName);
            }
            return value;
        }
        public void SetProperty(string propName, object propValue) {
            if (this.Entity != null) {
                this.Entity.SetPropValue(propName, propValue);
            }
        }
        #endregion
        #region Object
        /// <summary>
        /// Looks up the property map by name in the mapper and reads the mapped field's value
        /// through the handler's GetFieldParameter.
        /// </summary>
        public object GetField(string namespaceFieldName) {
            object value = null;
            if (this.Mapper != null) {
                GARLAVEX.Platform.DB.DBPropertyMap prop = this.Mapper.FindPropertyMap(namespaceFieldName);
                if (prop != null) {
                    GARLAVEX.Platform.DB.DBField map = prop.Field;
                    if (map != null) {
                        value = _componentHandler.GetFieldParameter(map);
                    }
                }
            }
            return value;
        }
        public void SetField(string namespaceFieldName, object fieldValue) {
            if (this.Mapper != null) {
                GARLAVEX.Platform.DB.DBPropertyMap prop = this.Mapper.FindPropertyMap(namespaceFieldName);
                if (prop != null) {
                    GARLAVEX.Platform.DB.DBField map = prop.Field;
                    if (map != null) {
                        // Writes straight into the field's FieldStorage instead of going through
                        // the handler as GetField does.
                        map.FieldStorage=fieldValue;
                    }
                }
            }
        }
        #endregion
        #endregion
        #region Constructors
        /// <summary>
        /// A null handler is accepted; every member then reports false or null, or does nothing.
        /// </summary>
        public MapHandler(ComponentHandler ch) {
            _componentHandler = ch;
        }
        #endregion
    }

    /// <summary>
    /// Base type for components that keep an entity cache; subclasses must provide
    /// ClearEntityCache.
    /// </summary>
    public abstract class MapperComponent
    {
        public abstract void ClearEntityCache();
    }
}
