using JalleVik.Core.UISystem.UICoreSystem;

namespace JalleVik.Core.UISystem.UIAttribute
{
    /// <summary>
    /// Names of screen mapping identifiers; the same ids as UIConfig.
    /// </summary>
    public static class UIMappingIdentifierName
    {
        public const long UI_GameplayCards = UIConfig.GameplayCards.Id;
        public const long UI_Compost = UIConfig.Compost.Id;
        public const long UI_DeckList = UIConfig.DeckList.Id;
    }

    public enum UIScreenType : long
    {
        Gameplay = UIConfig.MainGameplay.Id,
        Loading = 6,
    }
}
