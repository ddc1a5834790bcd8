/*
 * Base for the direction-specific strategies that ComponentFactory uses to feed arguments into a
 * component method and store its results. It holds the factory, map, entity and mapper passed at
 * construction. It exposes the factory's display names, falling back to its own placeholders when
 * the factory or a name is null. Subclasses supply the field-argument lookup, result saving and
 * the load flag, while property arguments are read from the entity by default.
 */
namespace GARLAVEX.Platform
{
    using GARLAVEX.Platform.DB;
    
    
    public abstract class ComponentHandler
    {
        protected ComponentFactory _cf;
        
        protected ComponentPropertyMap _cpm;
        
        protected Entity _entity;
        
        protected DBEntityMapper _mapper;
        
        /// <summary>
        /// Each name property returns the factory's value when both exist and a braced placeholder
        /// otherwise; they exist only for log text.
        /// </summary>
        protected string PropertyName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.PropertyName != null)))
                {
                    return this._cf.PropertyName;
                }
                return "{NoProperty}";
            }
        }
        
        protected string FieldName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.FieldName != null)))
                {
                    return this._cf.FieldName;
                }
                return "{NoField}";
            }
        }
        
        protected string ComponentName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.ComponentName != null)))
                {
                    return this._cf.ComponentName;
                }
                return "{NoComponent}";
            }
        }
        
        protected string EntityName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.EntityName != null)))
                {
                    return this._cf.EntityName;
                }
                return "{NoEntity}";
            }
        }
        
        protected string LibraryName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.LibraryName != null)))
                {
                    return this._cf.LibraryName;
                }
                return "{NoLibrary}";
            }
        }
        
        protected string ClassName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.ClassName != null)))
                {
                    return this._cf.ClassName;
                }
                return "{NoClass}";
            }
        }
        
        protected string MethodName
        {
            get
            {
                if (((this._cf != null) 
                            && (this._cf.MethodName != null)))
                {
                    return this._cf.MethodName;
                }
                return "{NoMethod}";
            }
        }
        
        public Entity Entity
        {
            get
            {
                return this._entity;
            }
        }
        
        public DBEntityMapper Mapper
        {
            get
            {
                return this._mapper;
            }
        }
        
        /// <summary>
        /// ComponentFactory writes this value into the component's IsLoad member before invoking
        /// it.
        /// </summary>
        public abstract bool IsLoad();
        
        /// <summary>
        /// Returns null when there is no entity; otherwise the entity resolves propName.
        /// </summary>
        public virtual object GetPropertyParameter(string propName)
        {
            object value;
            value = null;
            if ((this._entity != null))
            {
                value = this._entity.GetPropValue(propName);
            }
            return value;
        }
        /// <summary>
        /// Subclasses decide where field arguments come from; ComponentLoadHandler asks its
        /// LoadDataHandler.
        /// </summary>
        public abstract object GetFieldParameter(DBField dbField);
        
        /// <summary>
        /// Called after each successful invoke with the method's return value, which is null for
        /// void methods.
        /// </summary>
        public abstract void SaveReturnValue(object objReturn);
        
        /// <summary>
        /// Filters which mapped parameters reach SaveParameterValue; ComponentFactory also requires
        /// the parameter to be out or by-ref.
        /// </summary>
        public abstract bool IsParameterSavable(ComponentParameter parm);
        
        public abstract void SaveParameterValue(ComponentParameter parm, object objValue);
        
        /// <summary>
        /// Checks factory, map, entity and mapper in that order, logging the first null and
        /// returning false. ComponentLoadHandler extends it by calling the base first.
        /// </summary>
        public virtual bool ValidateHandler()
        {
            string errorMessage;
            if ((this._cf == null))
            {
                errorMessage = string.Format("Component Factory is NULL!");
                Logger.LogError(Logger.Logs.Component, "ComponentHandler.ValidateHandler()", "{NullComponentFactory}", null, errorMessage);
                return false;
            }
            if ((this._cpm == null))
            {
                errorMessage = string.Format("Component Property Map is NULL for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentHandler.ValidateHandler()", "{NullComponentPropertyMap}", null, errorMessage);
                return false;
            }
            if ((this._entity == null))
            {
                errorMessage = string.Format("Entity is NULL for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentHandler.ValidateHandler()", "{NullEntity}", null, errorMessage);
                return false;
            }
            if ((this._mapper == null))
            {
                errorMessage = string.Format("Mapper is NULL for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentHandler.ValidateHandler()", "{NullEntity}", null, errorMessage);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Stores its arguments without checks; ValidateHandler is where nulls are reported.
        /// </summary>
        public ComponentHandler(ComponentFactory cf, ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper)
        {
            this._cf = cf;
            this._cpm = cpm;
            this._entity = entity;
            this._mapper = mapper;
        }
    }
}
