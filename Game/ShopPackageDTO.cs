using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PackageDTO
{
    public string ItemId;
    public string Prefix;
    public int Amount;
}

[System.Serializable]
public class ShopPackageDTO
{
    public string ID;
    public string PackageName;
    /// <summary>
    /// Both item lists start as empty lists, so a newly constructed package can be iterated without
    /// a null check.
    /// </summary>
    public List<PackageDTO> RequireItems = new();
    public List<PackageDTO> RewardItems = new();

    public int PriorityOrder;
    public bool IsOwnedByDefault;
    public bool IsEquippedByDefault;

    /// <summary>
    /// Defaults to the text NONE rather than null or an empty path.
    /// </summary>
    public string SpriteResourcePath = "NONE";
}
