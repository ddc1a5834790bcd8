/*
 * Creates business entities by reflection. A name is turned into a type inside the
 * GARLAVEX.Platform namespace and passed to the Type overload. That overload calls the type's
 * parameterless constructor, public or not, and returns the object cast to Entity.
 */
using System;
using System.Reflection;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform {
    public class VSFFactory {

        #region Business Entity Functions
        public virtual Entity CreateEntity(string entityName)
        {
            // The name is resolved inside the GARLAVEX.Platform namespace. throwOnError is true,
            // so an unknown name throws instead of returning null.
            System.Type t = System.Type.GetType("GARLAVEX.Platform." + entityName, true);
            return CreateEntity(t);
        }

        /// <summary>
        /// NonPublic in the binding flags lets entities hide their constructors. Null args select
        /// the parameterless constructor. A created object that is not an Entity comes back as
        /// null.
        /// </summary>
        public virtual Entity CreateEntity(Type entityType)
        {
            object[] args = null;
            object instance;
            Entity entity;

            instance = entityType.InvokeMember(null, BindingFlags.CreateInstance |
              BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly,
              null, null, args);

            entity = instance as Entity;
            return entity;
        }
        #endregion
    }
}
