/*
 * An empty handler that relies on the base class and on attributes giving a resources path, a
 * `RESOURCES` load method, the `UI_GameplayCards` identifier and a startup-load flag of false.
 */
using JalleVik.AudioSystem;
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using UnityEngine;

namespace JalleVik.Module.UISystem.GameplayCards
{
    [UILoadResourcePath("UI.GameplayCards/UI.GameplayCards")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UIMappingIdentifier(UIMappingIdentifierName.UI_GameplayCards)]
    [UILoadOnStartup(false)]
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIGameplayCardsHandler")]
    public class UIGameplayCardsHandler : Core.UISystem.UICoreSystem.UIBaseHandler
    {
    }
}
