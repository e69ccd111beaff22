/*
 * Registers the settings panel with the UI system through attributes only: a mapping id, a
 * Resources load path and a startup flag of false. All behaviour comes from UIBaseHandler.
 */
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.Setting
{
    [UILoadOnStartup(false)]
    [UIMappingIdentifier((long)UINameID.Setting)]
    [UILoadResourcePath("UI.Setting/UI.Setting")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/UISystem/UISettingsHandler")]
    public class UISettingsHandler : UIBaseHandler
    {

    }
}
