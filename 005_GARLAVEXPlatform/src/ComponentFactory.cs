/*
 * Builds a component object named by a ComponentPropertyMap through reflection, gives it a load or
 * save handler, calls the mapped method, and stores the results back through that handler.
 * Arguments for the call come from constants, entity properties or data fields. ExecuteComponent
 * runs the steps in order. InitComponentFactory fills the display-name fields and picks the
 * handler, and CreateComponentObject reuses or builds the instance. SetDirectionProperty and
 * SetHandlerProperty inject state, GetMethodParameters and InitParameters prepare the call, and
 * after Invoke the return value and out or by-ref arguments go back to the handler. Every
 * ExecuteComponent call resets the name fields and _componentHandler, while _componentObjects
 * persists across calls on the same factory.
 */
namespace GARLAVEX.Platform
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    using GARLAVEX.Platform.DB;
    
    
    public class ComponentFactory
    {
        
        /// <summary>
        /// Member name that SetDirectionProperty looks up on the component object; to receive the
        /// direction it must be a public bool field or a writable bool property.
        /// </summary>
        private const string DirectionName = "IsLoad";
        
        /// <summary>
        /// Member name that SetHandlerProperty looks up; it must be a public field or writable
        /// property whose type is exactly MapHandler.
        /// </summary>
        private const string HandlerName = "Handler";
        
        /// <summary>
        /// Cache of component objects keyed by the map's Object name. It is created on the first
        /// shared component and kept for the factory's lifetime, so later ExecuteComponent calls
        /// with the same name reuse one instance.
        /// </summary>
        private ObjectCollection _componentObjects;
        
        /// <summary>
        /// Load or save strategy chosen by InitComponentFactory. Every later step reads arguments
        /// from it or writes results to it, so it must be set before any of them run.
        /// </summary>
        private ComponentHandler _componentHandler;
        
        /// <summary>
        /// These name fields only feed log and exception text, here and through ComponentHandler.
        /// InitComponentFactory sets each one to the map value, or to a braced placeholder such as
        /// {NoProperty} when the value is null or empty.
        /// </summary>
        public string PropertyName;
        
        public string FieldName;
        
        public string ComponentName;
        
        public string EntityName;
        
        public string LibraryName;
        
        public string NamespaceName;
        
        public string ClassName;
        
        public string MethodName;
        
        private bool InitComponentFactory(ComponentDirections direction, ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper, LoadDataHandler loadDataHandler)
        {
            this.PropertyName = ((cpm == null) 
                        || ((cpm.Property == null) 
                        || (cpm.Property.Length < 1))) ? "{NoProperty}" : cpm.Property;
            this.FieldName = ((cpm == null) 
                        || ((cpm.Field == null) 
                        || (cpm.Field.Length < 1))) ? "{NoField}" : cpm.Field;
            // ComponentName prefers the property name, then the field name. It tests only for
            // null, so an empty Property still wins: Property "" with Field "Qty" yields
            // ComponentName {NoProperty}.
            this.ComponentName = (cpm == null) ? "{NullComponentMap}" : ((cpm.Property != null) 
                        ? this.PropertyName : ((cpm.Field != null) 
                            ? this.FieldName : "{NoComponent}"));
            this.EntityName = ((entity == null) 
                        || ((entity.EntityName == null) 
                        || (entity.EntityName.Length < 1))) ? "{NoEntity}" : entity.EntityName;
            this.LibraryName = ((cpm == null) 
                        || ((cpm.Library == null) 
                        || (cpm.Library.Length < 1))) ? "{NoLibrary}" : cpm.Library;
            this.NamespaceName = ((cpm == null) 
                        || ((cpm.Namespace == null) 
                        || (cpm.Namespace.Length < 1))) ? "{NoNamespace}" : cpm.Namespace;
            this.ClassName = ((cpm == null) 
                        || ((cpm.Class == null) 
                        || (cpm.Class.Length < 1))) ? "{NoClass}" : cpm.Class;
            this.MethodName = ((cpm == null) 
                        || ((cpm.Method == null) 
                        || (cpm.Method.Length < 1))) ? "{NoMethod}" : cpm.Method;
            string errorMessage;
            // Only Load and Save get a handler. Only the load handler receives loadDataHandler,
            // which it later uses to supply field arguments.
            switch (direction)
            {
                case ComponentDirections.Load:
                    this._componentHandler = new ComponentLoadHandler(this, cpm, entity, mapper, loadDataHandler);
                    break;
                case ComponentDirections.Save:
                    this._componentHandler = new ComponentSaveHandler(this, cpm, entity, mapper);
                    break;
                default:
                    this._componentHandler = null;
                    break;
            }
            // Any other direction leaves no handler. This is logged and reported as false rather
            // than thrown, so ExecuteComponent returns before any object is created.
            if ((this._componentHandler == null))
            {
                errorMessage = string.Format("Component Handler is NULL for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.InitComponentFactory()", "{NoComponentHandler}", null, errorMessage);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Creates the shared-object cache on first use; later calls keep the existing collection
        /// and its entries.
        /// </summary>
        protected void CreateObjectCollection()
        {
            if ((this._componentObjects == null))
            {
                this._componentObjects = new ObjectCollection();
            }
        }
        
        /// <summary>
        /// Always builds a fresh instance and never consults the cache. Library, Namespace and
        /// Class are checked in that order, and the first missing one is logged and gives null.
        /// Otherwise AssemblyUtils.CreateAssemblyObject builds the object, and
        /// CreateComponentObject treats a null result as a failure.
        /// </summary>
        protected object CreateNewComponentObject(ComponentPropertyMap cpm)
        {
            string errorMessage;
            if ((cpm == null))
            {
                errorMessage = string.Format("Component Property Map Class is NULL for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.CreateNewComponentObject()", "{NoComponentPropMap}", null, errorMessage);
                return null;
            }
            if (((cpm.Library == null) 
                        || (cpm.Library.Length < 1)))
            {
                errorMessage = string.Format("Component Property Map Library is Missing for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.CreateNewComponentObject()", "{NoLibrary}", null, errorMessage);
                return null;
            }
            if (((cpm.Namespace == null) 
                        || (cpm.Namespace.Length < 1)))
            {
                errorMessage = string.Format("Component Property Map Namespace is Missing for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.CreateNewComponentObject()", "{NoNamespace}", null, errorMessage);
                return null;
            }
            if (((cpm.Class == null) 
                        || (cpm.Class.Length < 1)))
            {
                errorMessage = string.Format("Component Property Map Class is Missing for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.CreateNewComponentObject()", "{NoClass}", null, errorMessage);
                return null;
            }
            return AssemblyUtils.CreateAssemblyObject(cpm.Library, cpm.Namespace, cpm.Class);
        }
        
        /// <summary>
        /// When the map names a shared Object that is already cached, the cached instance is
        /// returned. Otherwise a new object is built, and it is stored under the shared name if one
        /// is given. Unlike the other helpers, this one throws VSFException instead of returning
        /// null.
        /// </summary>
        protected object CreateComponentObject(ComponentPropertyMap cpm)
        {
            if ((cpm == null))
            {
                string localString = "Component Map Class is NULL for Entity {0}!";
                object[] VSFError = new object[1];
                VSFError[0] = this.EntityName;
                throw new VSFException(VSFLayer.Component, localString, VSFError);
            }
            object result;
            result = null;
            // locate shared component
            string sharedName;
            sharedName = cpm.Object;
            // A null or empty Object name means the component is never shared, so a new instance
            // is built on every call.
            if (((sharedName != null) 
                        && ((sharedName.Length > 0) 
                        && (this._componentObjects != null))))
            {
                result = this._componentObjects[sharedName];
                if ((result != null))
                {
                    return result;
                }
            }
            result = this.CreateNewComponentObject(cpm);
            if ((result == null))
            {
                string localString1 = "Component Object Class Failed to Load for Entity {0} (Library={1}, Namespace={2}, Class={3})!";
                object[] VSFError1 = new object[4];
                VSFError1[0] = this.EntityName;
                VSFError1[1] = this.LibraryName;
                VSFError1[2] = this.NamespaceName;
                VSFError1[3] = this.ClassName;
                throw new VSFException(VSFLayer.Component, localString1, VSFError1);
            }
            // Only named objects are cached. The cache is created here on first use, which is why
            // the lookup above must tolerate a null cache.
            if (((sharedName != null) 
                        && (sharedName.Length > 0)))
            {
                this.CreateObjectCollection();
                if ((this._componentObjects != null))
                {
                    // save shared component
                    this._componentObjects[sharedName] = result;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Tells the component whether it runs in load or save mode by writing the handler's IsLoad
        /// result into its IsLoad member. A public bool field is tried first and ends the method. A
        /// writable bool property is tried only after that. A member of another type, or no member,
        /// is skipped without error.
        /// </summary>
        protected void SetDirectionProperty(ComponentPropertyMap cpm, object objClass)
        {
            if (((cpm == null) 
                        || (objClass == null)))
            {
                string localString = "Component Map Class is NULL or Object Class is NULL for Entity {0}!";
                object[] VSFError = new object[1];
                VSFError[0] = this.EntityName;
                throw new VSFException(VSFLayer.Component, localString, VSFError);
            }
            bool isLoad;
            isLoad = this._componentHandler.IsLoad();
            // find IsLoad field
            FieldInfo field;
            field = objClass.GetType().GetField(ComponentFactory.DirectionName);
            if (((field != null) 
                        && field.IsPublic))
            {
                Type fieldType;
                fieldType = field.FieldType;
                if ((fieldType == typeof(bool)))
                {
                    // set isLoad field
                    field.SetValue(objClass, isLoad);
                    return;
                }
            }
            // find IsLoad property
            PropertyInfo prop;
            prop = objClass.GetType().GetProperty(ComponentFactory.DirectionName);
            if (((prop != null) 
                        && prop.CanWrite))
            {
                Type propType;
                propType = prop.PropertyType;
                if ((propType == typeof(bool)))
                {
                    // set IsLoad property
                    prop.SetValue(objClass, isLoad, null);
                }
            }
        }
        
        /// <summary>
        /// Gives the component a MapHandler wrapping the current handler, using the Handler member
        /// with the same field-then-property order as SetDirectionProperty. Null inputs are only
        /// logged and the method returns without throwing, unlike SetDirectionProperty.
        /// </summary>
        protected void SetHandlerProperty(ComponentPropertyMap cpm, object objClass)
        {
            string errorMessage;
            if (((cpm == null) 
                        || (objClass == null)))
            {
                errorMessage = string.Format("Component Map Class is NULL or Object Class is NULL for Entity {0}!", this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.SetDirectionProperty()", "{NullParameters}", null, errorMessage);
                return;
            }
            MapHandler mapHandler;
            mapHandler = new MapHandler(this._componentHandler);
            // find Handler field
            FieldInfo field;
            field = objClass.GetType().GetField(ComponentFactory.HandlerName);
            if (((field != null) 
                        && field.IsPublic))
            {
                Type fieldType;
                fieldType = field.FieldType;
                if ((fieldType == typeof(MapHandler)))
                {
                    // set Handler field
                    field.SetValue(objClass, mapHandler);
                    return;
                }
            }
            // find Handler property
            PropertyInfo prop;
            prop = objClass.GetType().GetProperty(ComponentFactory.HandlerName);
            if (((prop != null) 
                        && prop.CanWrite))
            {
                Type propType;
                propType = prop.PropertyType;
                if ((propType == typeof(MapHandler)))
                {
                    // set Handler property
                    prop.SetValue(objClass, mapHandler, null);
                }
            }
        }
        
        /// <summary>
        /// Every parameter not marked out counts as an input, including a null ParameterInfo. A ref
        /// parameter is therefore an input here and also an output in IsOutParameter.
        /// </summary>
        protected bool IsInParameter(ParameterInfo parmInfo)
        {
            bool result;
            result = true;
            if (((parmInfo != null) 
                        && parmInfo.IsOut))
            {
                result = false;
            }
            return result;
        }
        
        /// <summary>
        /// True for out parameters and for any by-reference type, so ref arguments are copied back
        /// after the call as well; a null ParameterInfo gives false.
        /// </summary>
        protected bool IsOutParameter(ParameterInfo parmInfo)
        {
            bool result;
            result = false;
            if ((parmInfo != null))
            {
                result = parmInfo.IsOut;
                if ((result == false))
                {
                    Type type;
                    type = parmInfo.ParameterType;
                    if ((type != null))
                    {
                        result = type.IsByRef;
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Finds the public method named by the map on the component's runtime type. It checks that
        /// the method declares exactly as many parameters as the map lists, so a method (int, out
        /// string) needs two ComponentParameters. Each failure is logged and returns false, and mi
        /// and the arrays may already be filled when the count check fails. GetMethod by name alone
        /// throws AmbiguousMatchException for an overloaded name instead of returning null.
        /// </summary>
        protected bool GetMethodParameters(ComponentPropertyMap cpm, object objClass, out MethodInfo mi, out ParameterInfo[] parmInfoArray, out ComponentParameter[] parms, out int iParmCount)
        {
            mi = null;
            parmInfoArray = null;
            parms = null;
            iParmCount = 0;
            string errorMessage;
            if ((cpm == null))
            {
                errorMessage = string.Format("Component Map Class is NULL for Entity {0}!", this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.GetMethodParameters()", "{NoComponentPropMap}", null, errorMessage);
                return false;
            }
            if ((objClass == null))
            {
                errorMessage = string.Format("Component Map Object Class is NULL for Class {0} and Entity {1}!", this.ClassName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.GetMethodParameters()", "{NullObjectClass}", null, errorMessage);
                return false;
            }
            if (((cpm.Method == null) 
                        || (cpm.Method.Length < 1)))
            {
                errorMessage = string.Format("Component Property Map Method is Missing for Component {0} and Entity {1}!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.GetMethodParameters()", "{NoMethod}", null, errorMessage);
                return false;
            }
            mi = objClass.GetType().GetMethod(cpm.Method);
            if ((mi == null))
            {
                errorMessage = string.Format("Failed {0}.GetMethod({1}) for Component Property Map for Component {2} and Entity {3}!", this.ClassName, this.MethodName, this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.GetMethodParameters()", "{NullMethodInfo}", null, errorMessage);
                return false;
            }
            parmInfoArray = mi.GetParameters();
            iParmCount = 0;
            if ((parmInfoArray != null))
            {
                iParmCount = parmInfoArray.Length;
            }
            int parmCount;
            parmCount = 0;
            parms = cpm.ComponentParameters;
            if ((parms != null))
            {
                parmCount = parms.Length;
            }
            // A null parameter list counts as zero, so a parameterless method matches a map with
            // no ComponentParameters.
            if ((iParmCount != parmCount))
            {
                errorMessage = string.Format("Incorrect Parameter Count ({0} != {1}) for Object {2} and Entity {3}!", iParmCount, parmCount, this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.GetMethodParameters()", "{BadParameterCount}", null, errorMessage);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Builds the argument array in map order, with entry i of parms paired with entry i of
        /// parmInfoArray; GetMethodParameters has already made their lengths equal. Null map
        /// entries, out-only parameters and unhandled parameter types leave null in their slot. The
        /// invoked method fills the out slots.
        /// </summary>
        protected void InitParameters(ParameterInfo[] parmInfoArray, ComponentParameter[] parms, int iParmCount, out object[] objParms)
        {
            objParms = null;
            // With no parameters objParms stays null, which MethodInfo.Invoke accepts for a
            // parameterless method.
            if ((iParmCount != 0))
            {
                objParms = new object[iParmCount];
                int curParm = 0;
                ComponentParameter parm;
                foreach (ComponentParameter tempLoopVar_parm in parms)
                {
                    parm = tempLoopVar_parm;
                    object value;
                    value = null;
                    if ((parm != null))
                    {
                        ParameterInfo parmInfo;
                        parmInfo = parmInfoArray[curParm];
                        if (this.IsInParameter(parmInfo))
                        {
                            switch (parm.Type)
                            {
                                case ParameterTypes.Constant:
                                    // Constants are converted to the declared parameter type.
                                    // Field and property values come from the handler, so where
                                    // they come from depends on the direction.
                                    value = MiscUtils.ConvertType(parm.Constant, parmInfo.ParameterType);
                                    break;
                                case ParameterTypes.Field:
                                    DBField field;
                                    field = parm.FieldReference;
                                    value = this._componentHandler.GetFieldParameter(field);
                                    break;
                                case ParameterTypes.Property:
                                    string prop;
                                    prop = parm.Property;
                                    value = this._componentHandler.GetPropertyParameter(prop);
                                    break;
                            }
                        }
                    }
                    objParms[curParm] = value;
                    // curParm also advances for null entries, so positions stay aligned with
                    // parmInfoArray.
                    curParm = (curParm + 1);
                }
            }
        }
        
        /// <summary>
        /// Failures come in two kinds: an unsupported direction is only logged and the method
        /// returns, while failures to create the object, resolve the method or execute it throw
        /// VSFException. The steps must keep this order, because every helper after
        /// InitComponentFactory reads _componentHandler and the name fields it sets.
        /// </summary>
        public void ExecuteComponent(ComponentDirections direction, ComponentPropertyMap cpm, Entity entity, DBEntityMapper mapper, LoadDataHandler loadDataHandler)
        {
            if ((this.InitComponentFactory(direction, cpm, entity, mapper, loadDataHandler) == false))
            {
                string errorMessage;
                errorMessage = string.Format("Initialize Component Factory Failed for Component {0} and Entity {1} is NULL!", this.ComponentName, this.EntityName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.ExecuteComponent()", "{NullParameter}", null, errorMessage);
                return;
            }
            object objClass;
            objClass = this.CreateComponentObject(cpm);
            if ((objClass == null))
            {
                string localString = "Component Object Class Failed to Load for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4})!";
                object[] VSFError = new object[5];
                VSFError[0] = this.ComponentName;
                VSFError[1] = this.EntityName;
                VSFError[2] = this.LibraryName;
                VSFError[3] = this.NamespaceName;
                VSFError[4] = this.ClassName;
                throw new VSFException(VSFLayer.Component, localString, VSFError);
            }
            // Direction and handler are injected before the method is resolved and invoked, so the
            // invoked method can read them.
            this.SetDirectionProperty(cpm, objClass);
            this.SetHandlerProperty(cpm, objClass);
            MethodInfo mi;
            mi = null;
            ParameterInfo[] parmInfoArray;
            parmInfoArray = null;
            ComponentParameter[] parms;
            parms = null;
            int parmCount;
            parmCount = 0;
            if ((this.GetMethodParameters(cpm, objClass, out mi, out parmInfoArray, out parms, out parmCount) == false))
            {
                string localString1 = "Component Object Class Failed to Load for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4})!";
                object[] VSFError1 = new object[5];
                VSFError1[0] = this.ComponentName;
                VSFError1[1] = this.EntityName;
                VSFError1[2] = this.LibraryName;
                VSFError1[3] = this.NamespaceName;
                VSFError1[4] = this.ClassName;
                throw new VSFException(VSFLayer.Component, localString1, VSFError1);
            }
            object[] objParms;
            objParms = null;
            this.InitParameters(parmInfoArray, parms, parmCount, out objParms);
            object objValue;
            objValue = null;
            try
            {
                // Exceptions from the invoked method are logged and rethrown as a VSFException, so
                // neither the return value nor out parameters are saved when the method fails.
                objValue = mi.Invoke(objClass, objParms);
            }
            catch (System.Exception err)
            {
                string errorMessage;
                errorMessage = string.Format("Component Object Method Execute Failed for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4}, Method={5})!", this.ComponentName, this.EntityName, this.LibraryName, this.NamespaceName, this.ClassName, this.MethodName);
                Logger.LogError(Logger.Logs.Component, "ComponentFactory.ExecuteComponent()", errorMessage, null, err);
                string localString2 = "Component Object Method Execute Failed for Component {0} and Entity {1} (Library={2}, Namespace={3}, Class={4}, Method={5})!";
                object[] VSFError2 = new object[6];
                VSFError2[0] = this.ComponentName;
                VSFError2[1] = this.EntityName;
                VSFError2[2] = this.LibraryName;
                VSFError2[3] = this.NamespaceName;
                VSFError2[4] = this.ClassName;
                VSFError2[5] = this.MethodName;
                throw new VSFException(VSFLayer.Component, localString2, VSFError2);
            }
            // The return value is handed over even for void methods, where Invoke gives null; the
            // load handler then writes it to the mapped property.
            this._componentHandler.SaveReturnValue(objValue);
            // Copies back only parameters that the handler accepts and that are out or by-ref,
            // reading the values Invoke wrote into objParms. Positions match InitParameters
            // because curParm advances for every entry, null or not.
            if (((parmCount != 0) 
                        && (objParms != null)))
            {
                int curParm = 0;
                ComponentParameter parm;
                foreach (ComponentParameter tempLoopVar_parm in parms)
                {
                    parm = tempLoopVar_parm;
                    if (((parm != null) 
                                && this._componentHandler.IsParameterSavable(parm)))
                    {
                        ParameterInfo parmInfo;
                        parmInfo = parmInfoArray[curParm];
                        if (this.IsOutParameter(parmInfo))
                        {
                            object value;
                            value = objParms[curParm];
                            this._componentHandler.SaveParameterValue(parm, value);
                        }
                    }
                    curParm = (curParm + 1);
                }
            }
        }
    }
}
