/*
 * An attribute that may appear several times on one class; each use records a parent entity type,
 * a property name and a required flag. The values are only stored here and read back through the
 * properties.
 */
namespace GARLAVEX.Platform
{
    using System;
    
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple=true)]
    public class DependsOnEntityAttribute : Attribute
    {
        
        private Type parentType = null;
        private string propertyName = null;
        /// <summary>
        /// Defaults to true, so the two-argument constructor marks the dependency as required.
        /// </summary>
        private bool required = true;
        
        public DependsOnEntityAttribute(Type parentType, string propertyName)
        {
            this.parentType = parentType;
            this.propertyName = propertyName;
        }
        
        /// <summary>
        /// Chains to the two-argument constructor and then replaces the default required flag.
        /// </summary>
        public DependsOnEntityAttribute(Type parentType, string propertyName, bool required) : 
                this(parentType, propertyName)
        {
            this.required = required;
        }
        
        public bool Required
        {
            get
            {
                return required;
            }
            set
            {
                required = value;
            }
        }
        
        public Type ParentType
        {
            get
            {
                return parentType;
            }
            set
            {
                parentType = value;
            }
        }
        
        public string PropertyName
        {
            get
            {
                return propertyName;
            }
            set
            {
                propertyName = value;
            }
        }
    }
}
