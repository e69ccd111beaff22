/*
 * Declares no members of its own. It relies on the base handler and on attributes giving a
 * resources path, a `RESOURCES` load method, the `UI_DeckList` identifier and a startup-load flag
 * of false.
 */
using JalleVik.AudioSystem;
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using UnityEngine;

namespace JalleVik.Module.UISystem.DeckList
{
    [UILoadResourcePath("UI.DeckList/UI.DeckList")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UIMappingIdentifier(UIMappingIdentifierName.UI_DeckList)]
    [UILoadOnStartup(false)]
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIDeckListHandler")]
    public class UIDeckListHandler : Core.UISystem.UICoreSystem.UIBaseHandler
    {
    }
}
