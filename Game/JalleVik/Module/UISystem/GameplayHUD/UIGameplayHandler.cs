/*
 * Declares the Gameplay screen handler, which has no body of its own. Its attributes map it to
 * UIScreenType.Gameplay, give the resource path and the RESOURCES load method, and set startup
 * loading to false. All its logic comes from UIBaseHandler.
 */
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;

namespace JalleVik.Module.UISystem.GameplayHUD {
    [UILoadOnStartup(false)]
    [UIMappingIdentifier((long)UIScreenType.Gameplay)]
    [UILoadResourcePath("UI.MainGameplay/UI.MainGameplay")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.AddComponentMenu("PribeNo/UISystem/UIGameplayHandler")]
    public class UIGameplayHandler : UIBaseHandler { }
}
