/*
 * A handler with no members of its own. It carries the attribute settings that link the combo list
 * UI to the UI system: a startup flag set to false, the Resources load method, a resource path and
 * the UICOMBOLIST mapping id.
 */
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.ComboList
{
    [UILoadOnStartup(false)]
    [UILoadResourcePath("UI.ComboList/UI.ComboList")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UIMappingIdentifier((int)UIDatabase.UICOMBOLIST)]
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIComboListHandler")]
    public class UIComboListHandler : UIBaseHandler
    {
    }
}
