/*
 * Gives a handler class the Resources path used for the RESOURCES load method; without it
 * UIManager stores an empty path.
 */
using System;

namespace JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute
{
    [AttributeUsage(AttributeTargets.Class,AllowMultiple = false)]
    public class UILoadResourcePathAttribute : Attribute
    {
        public string ResourcePath { get; }

        public UILoadResourcePathAttribute(string resourcePath)
        {
            this.ResourcePath = resourcePath;
        }
    }
}
