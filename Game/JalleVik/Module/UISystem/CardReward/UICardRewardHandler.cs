/*
 * A handler with no members of its own. It carries the attribute settings that link the card
 * reward UI to the UI system: a startup flag set to false, the Resources load method, a resource
 * path and the UICARDREWARD mapping id.
 */
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;

namespace JalleVik.Module.UISystem.CardReward
{
    [UILoadOnStartup(false)]
    [UILoadResourcePath("UI.CardReward/UI.CardReward")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    [UIMappingIdentifier((int)UIDatabase.UICARDREWARD)]
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UICardRewardHandler")]
    public class UICardRewardHandler : UIBaseHandler
    {
    }
}
