/*
 * Assigns a handler class the long identifier that UIManager uses as the key to register, load,
 * show and hide it.
 */
using System;

namespace JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute
{
    [AttributeUsage(AttributeTargets.Class,AllowMultiple = false)]
    public class UIMappingIdentifierAttribute : Attribute
    {
        public long MappingIdentifier { get; }

        public UIMappingIdentifierAttribute(long mappingIdentifier)
        {
            this.MappingIdentifier = mappingIdentifier;
        }
    }
}
