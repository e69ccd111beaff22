/*
 * Holds one shop package record in an editor-created asset; the getter returns that same object
 * and the setter replaces it whole.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SO_ShopPackage", menuName = "NOVASource/Base/ShopPackageSO")]

public class ShopPackageSO : ScriptableObject
{
    [Header("SHOP PACKAGE DATAS")]
    [SerializeField] private ShopPackageDTO shopPackageDTO;
    public ShopPackageDTO ShopPackageDTO => shopPackageDTO;

    public void SetShopPackageDTO(ShopPackageDTO value) => shopPackageDTO = value;
}
