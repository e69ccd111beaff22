/*
 * Declares the Loading screen handler, which has no body of its own. Its attributes map it to
 * UIScreenType.Loading, set startup loading to true and give a resource path with the RESOURCES
 * load method. All its logic comes from UIBaseHandler.
 */
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;

namespace JalleVik.Module.UISystem.Loading {
    [UILoadOnStartup(true)]
    [UIMappingIdentifier((long)UIScreenType.Loading)]
    [UILoadResourcePath("UI.Loading/UI.Loading")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UnityEngine.DisallowMultipleComponent]
    [UnityEngine.AddComponentMenu("PribeNo/UISystem/UILoadingHandler")]
    public class UILoadingHandler : UIBaseHandler { }
}
