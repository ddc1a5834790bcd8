/*
 * Converts lists of entities into a one-table DataSet and offers helpers that treat
 * EntityCollection and ArrayList alike as entity lists. Each EntitiesToDataSet overload ends in
 * ConvertToDataSet. That method adds one column per non-empty property name and one row per
 * non-null entity. It fills each cell by asking the entity for the property qualified by the
 * entity's own name.
 */
namespace GARLAVEX.Platform
{
    using System.Collections;
    using System.Data;
    
    public class EntitySupport
    {
        
        /// <summary>
        /// Joins entity name and property into the key passed to GetNamespaceProperty; entity Order
        /// with property Total gives Order.Total.
        /// </summary>
        private const string NamespaceFormat = "{0}.{1}";
        
        public static DataSet EntitiesToDataSet(ArrayList entities, string[] properties)
        {
            return EntitiesToDataSet(entities, properties, null);
        }
        
        public static DataSet EntitiesToDataSet(ArrayList entities, string[] properties, System.Type[] colTypes)
        {
            return ConvertToDataSet(entities, properties, colTypes);
        }
        
        public static DataSet EntitiesToDataSet(EntityCollection entities, string[] properties)
        {
            return EntitiesToDataSet(entities, properties, null);
        }
        
        /// <summary>
        /// Reads the collection's Entities as an IList, so both list sources share one conversion
        /// path.
        /// </summary>
        public static DataSet EntitiesToDataSet(EntityCollection entities, string[] properties, System.Type[] colTypes)
        {
            return ConvertToDataSet((entities.Entities as IList), properties, colTypes);
        }
        
        protected static DataSet ConvertToDataSet(IList entities, string[] properties)
        {
            return ConvertToDataSet(entities, properties, null);
        }
        
        /// <summary>
        /// Returns null when properties or entities is null. A column-type array of the wrong
        /// length is logged and dropped, so every column then falls back to the default string
        /// type.
        /// </summary>
        protected static DataSet ConvertToDataSet(IList entities, string[] properties, System.Type[] colTypes)
        {
            DataSet ds;
            ds = null;
            if ((properties == null))
            {
                return ds;
            }
            if (((colTypes != null) 
                        && (properties.Length != colTypes.Length)))
            {
                string errorMessage;
                errorMessage = string.Format("Properties Length {0} does not match Column Types Length {1}!", properties.Length, colTypes.Length);
                Logger.LogError(Logger.Logs.Entity, "EntitySupport.ConvertToDataSet()", null, null, errorMessage);
                colTypes = null;
            }
            if ((entities != null))
            {
                ds = new DataSet();
                DataTable dt;
                dt = new DataTable();
                ds.Tables.Add(dt);
                // columns
                int propCount;
                propCount = 0;
                string prop;
                foreach (string tempLoopVar_prop in properties)
                {
                    prop = tempLoopVar_prop;
                    if (((prop != null) 
                                && (prop.Length > 0)))
                    {
                        // colTypes is indexed by position in properties, and empty names still use
                        // up a slot. With properties {"A", "", "C"} and types {int, string,
                        // double}, A becomes an int column and C a double column.
                        if (((colTypes != null) 
                                    && (colTypes[propCount] != null)))
                        {
                            dt.Columns.Add(prop, colTypes[propCount]);
                        }
                        else
                        {
                            dt.Columns.Add(prop);
                        }
                    }
                    propCount = (propCount + 1);
                }
                // rows
                Entity entity;
                // Each element is cast to Entity by the foreach, so a list holding other objects
                // throws InvalidCastException here.
                foreach (Entity tempLoopVar_entity in entities)
                {
                    entity = tempLoopVar_entity;
                    if ((entity != null))
                    {
                        DataRow dr;
                        dr = dt.NewRow();
                        // The row is added before it is filled; values set afterwards still land
                        // in the table.
                        dt.Rows.Add(dr);
                        string nsProp;
                        foreach (string tempLoopVar_prop in properties)
                        {
                            prop = tempLoopVar_prop;
                            if (((prop != null) 
                                        && (prop.Length > 0)))
                            {
                                nsProp = string.Format(EntitySupport.NamespaceFormat, entity.EntityName, prop);
                                dr[prop] = entity.GetNamespaceProperty(nsProp);
                            }
                        }
                    }
                }
            }
            return ds;
        }
        
        /// <summary>
        /// Matches the exact runtime type, so subclasses of EntityCollection or ArrayList, like any
        /// other object, give null.
        /// </summary>
        public static IList GetEntitiesList(object objData)
        {
            IList list;
            list = null;
            if ((objData != null))
            {
                if ((objData.GetType() == typeof(EntityCollection)))
                {
                    list = ((EntityCollection)(objData)).Entities;
                }
                else
                {
                    if ((objData.GetType() == typeof(ArrayList)))
                    {
                        list = ((ArrayList)(objData));
                    }
                }
            }
            return list;
        }
        
        /// <summary>
        /// Uses the same exact-type rule as GetEntitiesList; CreateListCollection builds an empty
        /// instance of either type.
        /// </summary>
        public static bool IsEntitiesList(System.Type type)
        {
            if ((type != null))
            {
                if (((type == typeof(EntityCollection)) 
                            || (type == typeof(ArrayList))))
                {
                    return true;
                }
            }
            return false;
        }
        
        public static object CreateListCollection(System.Type type)
        {
            if ((type != null))
            {
                if ((type == typeof(EntityCollection)))
                {
                    return new EntityCollection();
                }
                if ((type == typeof(ArrayList)))
                {
                    return new ArrayList();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Ignores null arguments and any list type other than the two supported ones without
        /// reporting it.
        /// </summary>
        public static void AddEntityToList(object objList, Entity entity)
        {
            if (((objList == null) 
                        || (entity == null)))
            {
                return;
            }
            if ((objList is EntityCollection))
            {
                EntityCollection ec;
                ec = objList as EntityCollection;
                if ((ec != null))
                {
                    ec.Add(entity);
                }
            }
            else
            {
                if ((objList is ArrayList))
                {
                    ArrayList list;
                    list = objList as ArrayList;
                    if ((list != null))
                    {
                        list.Add(entity);
                    }
                }
            }
        }
    }
}
