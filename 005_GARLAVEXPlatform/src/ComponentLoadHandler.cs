/*
 * Load-direction handler, created by ComponentFactory for ComponentDirections.Load. It supplies
 * data-field arguments through a LoadDataHandler callback and writes the method's return value and
 * out or by-ref results onto entity properties.
 */
namespace GARLAVEX.Platform
{
    using GARLAVEX.Platform.DB;
    
    
    public class ComponentLoadHandler : ComponentHandler
    {
        
        private LoadDataHandler _loadDataHandler;
        
        public override bool IsLoad()
        {
            return true;
        }
        
        /// <summary>
        /// Returns null when either the field or the callback object is missing, so that argument
        /// is passed as null.
        /// </summary>
        public override object GetFieldParameter(DBField dbField)
        {
            object value;
            value = null;
            if ((dbField != null) 
                        && (this._loadDataHandler != null))
            {
                value = this._loadDataHandler.LoadDataFieldCallback(dbField);
            }
            return value;
        }
        
        /// <summary>
        /// The return value goes to the entity property named by the map's Property; a null or
        /// empty Property, or a null entity, discards it.
        /// </summary>
        public override void SaveReturnValue(object objReturn)
        {
            if ((this._cpm != null))
            {
                string propName;
                propName = this._cpm.Property;
                if (((propName != null) 
                            && ((propName.Length > 0) 
                            && (this._entity != null))))
                {
                    this._entity.SetPropValue(propName, objReturn);
                }
            }
        }
        
        /// <summary>
        /// Only property parameters with a non-empty name are written back, so constant and field
        /// parameters are dropped even when they are out or by-ref.
        /// </summary>
        public override bool IsParameterSavable(ComponentParameter parm)
        {
            bool result;
            result = false;
            if ((parm != null))
            {
                result = (parm.IsPropertyParameter() 
                            && ((parm.Property != null) 
                            && (parm.Property.Length > 0)));
            }
            return result;
        }
        
        /// <summary>
        /// Repeats the name and entity checks itself, so a call that skipped IsParameterSavable
        /// still writes nothing for an empty name or a missing entity.
        /// </summary>
        public override void SaveParameterValue(ComponentParameter parm, object objValue)
        {
            if (((parm != null) 
                        && ((parm.Property != null) 
                        && ((parm.Property.Length > 0) 
                        && (this._entity != null)))))
            {
                string propName;
                propName = parm.Property;
                this._entity.SetPropValue(propName, objValue);
            }
        }
        
        /// <summary>
        /// Adds a check for the load-data callback after the base checks have passed.
        /// </summary>
        public override bool ValidateHandler()
        {
            if ((base.ValidateHandler() == false))
            {
                return false;
            }
            if ((this._loadDataHandler == null))
            {
                string errorMessage;
                errorMessage = string.Format("Load Data Handler is NULL for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentLoadHandler.ValidateHandler()", "{NullLoadDataHandler}", null, errorMessage);
                return false;
            }
            return true;
        }
        
        public ComponentLoadHandler(ComponentFactory cf, ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper, LoadDataHandler loadDataHandler) : 
                base(cf, cpm, entity, mapper)
        {
            this._loadDataHandler = loadDataHandler;
        }
    }
}
