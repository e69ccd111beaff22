/// <summary>
/// Serializable record pairing a package ID with whether that package has been purchased.
/// </summary>
[System.Serializable]
public class UserShopPackageDTO
{
    public string ID;
    public bool IsPurchased;
}
