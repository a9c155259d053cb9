using System;
using MiveNix.Layout;

namespace MiveNix.Entities
{
    public class EntityDescriptor
    {
        /// <summary>
        /// Default policy that allows everything except resizing; subclasses override per entity
        /// type.
        /// </summary>
        public virtual bool IsPersistable( Type t )
        {
            return true;
        }

        public virtual bool IsCreatable( Type t )
        {
            return true;
        }

        public virtual bool IsDeletable( Type t )
        {
            return true;
        }

        public virtual bool IsSelectable( Type t )
        {
            return true;
        }

        public virtual bool IsResizable( Type t )
        {
            return false;
        }

        public virtual string GetDisplayName( Type t )
        {
            return t.Name;
        }

        public virtual Image GetIcon( Type t )
        {
            return null;
        }
    }

    /// <summary>
    /// Associates a type with an instance of a L{EntityDescriptor}
    /// </summary>
    [AttributeUsage( AttributeTargets.Class )]
    public class EntityDescriptorAttribute : Attribute
    {
        /// <summary>
        /// Constructs a L{EntityDesriptorAttribute} by initializing its properties.
        /// </summary>
        /// <param name="type">Type property</param>
        public EntityDescriptorAttribute( Type type )
        {
            Type = type;
        }

        /// <summary>
        /// The type of the L{EntityDesccriptor}.
        /// </summary>
        public Type Type
        {
            get;
            private set;
        }
    }
}
