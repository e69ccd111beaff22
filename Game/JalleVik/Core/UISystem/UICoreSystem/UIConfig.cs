namespace JalleVik.Core.UISystem.UICoreSystem
{
    /// <summary>
    /// Mapping identifiers of the screens, as UIManager.Show and Hide take them. Each Id equals the
    /// UIMappingIdentifier of its handler class; UINameID, UIDatabase, UIScreenType and
    /// UIMappingIdentifierName name the same ids, and the scene transition (5) and loading (6)
    /// screens complete the set. All are distinct and none is 0 or -1, which mean unregistered
    /// and not loaded.
    /// </summary>
    public static class UIConfig
    {
        public static class Splash { public const long Id = 1; }
        public static class MainGameplay { public const long Id = 2; }
        public static class GameplayCards { public const long Id = 3; }
        public static class Compost { public const long Id = 4; }
        public static class MainMenuHUB { public const long Id = 7; }
        public static class CardReward { public const long Id = 8; }
        public static class DeckList { public const long Id = 9; }
        public static class ComboList { public const long Id = 10; }
        public static class Settings { public const long Id = 11; }
        public static class RunResult { public const long Id = 26; }
    }

    public enum UINameID : long
    {
        Splash = UIConfig.Splash.Id,
        Setting = UIConfig.Settings.Id,
    }

    public enum UIDatabase
    {
        UICARDREWARD = (int)UIConfig.CardReward.Id,
        UICOMBOLIST = (int)UIConfig.ComboList.Id,
    }
}
