/*
 * Tells UIManager's assembly scan whether to instantiate a handler class at startup; it must be
 * present, even as false, for registration.
 */
using System;

namespace JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute
{
    [AttributeUsage(AttributeTargets.Class,AllowMultiple = false)]
    public class UILoadOnStartupAttribute : Attribute
    {
        public bool IsLoadOnStartup { get; }

        public UILoadOnStartupAttribute(bool isLoadOnStartup)
        {
            IsLoadOnStartup = isLoadOnStartup;
        }
    }
}
