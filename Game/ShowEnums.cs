/// <summary>
/// Serializable enums for a show mode, default or random, and a screen position.
/// </summary>
[System.Serializable]
public enum EShowMode
{
    Default,
    Random
}

[System.Serializable]
public enum EShowPosition
{
    None,
    LeftCenterScreen,
    RightCenterScreen,
    CenterScreen,
    OnSelf
}
