/*
 * Registers the splash with the UI system through attributes only: a mapping id, a Resources load
 * path and a startup flag of true. All behaviour comes from UIBaseHandler.
 */
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.Splash
{
    [UILoadOnStartup(true)]
    [UIMappingIdentifier((long)UINameID.Splash)]
    [UILoadResourcePath("UI/Splash/UISplash")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/UISystem/UISplashHandler")]
    public class UISplashHandler : UIBaseHandler
    {

    }
}
