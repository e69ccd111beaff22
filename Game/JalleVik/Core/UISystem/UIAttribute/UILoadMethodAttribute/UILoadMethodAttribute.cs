/*
 * Marks a UI handler class with how its prefab is loaded; UIManager registers only handler classes
 * carrying it.
 */
using System;
namespace JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute
{
    [AttributeUsage(AttributeTargets.Class,AllowMultiple = false)]
    public class UILoadMethodAttribute : Attribute
    {
        public UILoadMethod LoadMethod { get; }

        public UILoadMethodAttribute(UILoadMethod loadMethod)
        {
            LoadMethod = loadMethod;
        }
    }
}
