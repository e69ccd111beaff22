/*
 * Declares no members of its own. Its behavior comes from the base handler and from attributes
 * giving a resources path, a `RESOURCES` load method, the `UI_Compost` identifier and a
 * startup-load flag of false.
 */
using JalleVik.AudioSystem;
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using UnityEngine;

namespace JalleVik.Module.UISystem.Compost
{
    [UILoadResourcePath("UI.Compost/UI.Compost")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UIMappingIdentifier(UIMappingIdentifierName.UI_Compost)]
    [UILoadOnStartup(false)]
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICompostHandler")]
    public class UICompostHandler : Core.UISystem.UICoreSystem.UIBaseHandler
    {
    }
}
