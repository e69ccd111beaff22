/*
 * Loads shop package definitions from Resources or Addressables, turns each into a ShopPackageData
 * keyed by package ID, and runs purchases against them. InitAsync builds the loader and config.
 * The config's completion callback fills the dictionary, attaches one buy action per required
 * item, raises the inited event and then sets IsInited. A purchase goes through a Provider. On
 * success, rewards are added through prefix-selected item managers, required items are spent only
 * for the default provider, and the purchase is recorded with UserShopPackageController. OnRelease
 * empties the dictionary and drops the config so InitAsync can run again.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using JalleVik.CoreSystems.Database.Services.AddressableSOService;
using JalleVik.CoreSystems.Database.Services.ResourceSOService;
using UnityEngine;

namespace JalleVik.CoreSystems.ShopPackage
{
    /// <summary>
    /// Raised on the event bus when a buy is refused, either by the provider or because the player
    /// lacks the required items.
    /// </summary>
    public struct OnBuyPackageFailedEvent : IEvent
    {
        public string PackageID;

        public OnBuyPackageFailedEvent(string packageID)
        {
            PackageID = packageID;
        }
    }

    public class ShopPackageController
    {
        /// <summary>
        /// This class only adds entries, skipping IDs already present, and empties the dictionary
        /// in OnRelease.
        /// </summary>
        private Dictionary<string, ShopPackageData> shopPackages = new Dictionary<string, ShopPackageData>();

        private ShopPackageDataConfigs shopPackageDataConfigs;
        private ResourcesSODataLoader<ShopPackageSO> resourcesShopPackageService;
        private AddressableSOServiceGeneric<ShopPackageSO> addressableShopPackageService;

        private static readonly string SHOP_PACKAGE_SO_RESOURCE_PATH = "SODatas/ShopPackages";
        private static readonly string ADDRESSABLE_SO_LABEL = "ShopPackageSOs";
        private bool useAddressables;

        private OnShopPackageInitedEvent onShopPackageInitedEvent = new OnShopPackageInitedEvent();
        private OnShopPackageReleaseEvent onShopPackageReleaseEvent = new OnShopPackageReleaseEvent();

        public Dictionary<string, ShopPackageData> ShopPackages => shopPackages;

        public bool IsInited { get; private set; }

        public bool IsIniting { get; private set; }

        /// <summary>
        /// Returns at once if the controller is already loaded or loading, and a second caller does
        /// not wait for the first load. IsIniting is reset in the finally block even when loading
        /// throws. IsInited is set only by the completion callback, not here.
        /// </summary>
        public async UniTask InitAsync(bool useAddressables = false)
        {
            if (IsInited || IsIniting)
            {
                return;
            }

            IsIniting = true;
            this.useAddressables = useAddressables;
            
            ISODataLoader<ShopPackageSO> shopPackageSoDataLoader = useAddressables
                ? new AddressablesDataLoader<ShopPackageSO>(
                    new AddressableSOServiceGeneric<ShopPackageSO>(ADDRESSABLE_SO_LABEL))
                : new ResourcesSODataLoader<ShopPackageSO>(
                    new ResourceSOServiceGeneric<ShopPackageSO>(SHOP_PACKAGE_SO_RESOURCE_PATH));

            shopPackageDataConfigs = new ShopPackageDataConfigs(shopPackageSoDataLoader);
            // Removing the handler before adding it keeps it from being attached twice to this
            // config.
            shopPackageDataConfigs.OnInitCompleted -= UpdateShopPackageDictionary;
            shopPackageDataConfigs.OnInitCompleted += UpdateShopPackageDictionary;
            try
            {
                await shopPackageDataConfigs.LoadAsync();
            }
            finally
            {
                IsIniting = false;
            }
        }

        #region Config

        /// <summary>
        /// Runs when the config finishes loading and builds entries in ascending PriorityOrder. The
        /// inited event is raised before IsInited is set, so handlers of that event still see
        /// IsInited as false.
        /// </summary>
        private void UpdateShopPackageDictionary()
        {
            Debug.Log($"[ShopPackageController] Loaded | SUCCESS | Total Shop Packages: {shopPackageDataConfigs.Data.Count}");

            foreach (ShopPackageDTO shopPackageDTO in shopPackageDataConfigs.GetAllShopPackageSorted())
            {
                if (!shopPackages.ContainsKey(shopPackageDTO.ID))
                {
                    ShopPackageData shopPackageData = new ShopPackageData();
                    shopPackageData.SetShopPackageDTO(shopPackageDTO);
                    // The sprite is null when the path is empty or "NONE".
                    shopPackageData.SetShopPackageSprite(LoadSpriteFromResources(shopPackageDTO.SpriteResourcePath));
                    LoadBuyActionDictionary(shopPackageDTO, shopPackageData);
                    shopPackages[shopPackageDTO.ID] = shopPackageData;
                }
            }

            EventBus<OnShopPackageInitedEvent>.Raise(onShopPackageInitedEvent);
            IsInited = true;
        }

        /// <summary>
        /// Registers one buy action for each non-null required item, keyed by that PackageDTO. When
        /// invoked, the action checks whether the player holds enough of that item. If so, it buys
        /// through the default provider; otherwise it raises the failure event.
        /// </summary>
        private void LoadBuyActionDictionary(ShopPackageDTO shopPackageDTO, ShopPackageData shopPackageData)
        {
            foreach (PackageDTO packageDTO in shopPackageDTO.RequireItems)
            {
                if (packageDTO == null)
                {
                    continue;
                }

                shopPackageData.AddActionOnBuy(packageDTO, data =>
                {
                    if (IsSpendRequiredItemValid(packageDTO))
                    {
                        // The package ID comes from the data passed in when the action is invoked,
                        // not from the shopPackageDTO captured here.
                        OnBuy(data.ShopPackageDTO.Value.ID, packageDTO, defaultProvider);
                        return;
                    }

                    ShowMessageError();
                });
            }
        }

        private void ShowMessageError()
        {
            EventBus<OnBuyPackageFailedEvent>.Raise(new OnBuyPackageFailedEvent());
        }

        #endregion

        /// <summary>
        /// Unknown IDs give null instead of throwing.
        /// </summary>
        public ShopPackageData GetShopPackageData(string ID)
        {
            return TryGetShopPackageData(ID, out ShopPackageData shopPackageData) ? shopPackageData : null;
        }

        public bool TryGetShopPackageData(string ID, out ShopPackageData data)
        {
            return shopPackages.TryGetValue(ID, out data);
        }

        public bool ContainsShopPackage(string ID)
        {
            return shopPackages.ContainsKey(ID);
        }

        public Sprite GetSprite(string packageId)
        {
            // Null when the package is unknown or has no sprite.
            return GetShopPackageData(packageId)?.ShopPackageSprite.Value;
        }

        #region Sprite

        /// <summary>
        /// Empty or "NONE" paths skip loading and give null. There is no cache, so each call goes
        /// to Resources.Load, which returns null when no sprite exists at the path.
        /// </summary>
        private Sprite LoadSpriteFromResources(string path)
        {
            if (string.IsNullOrEmpty(path) || path == "NONE")
            {
                return null;
            }

            // Resource path must be relative, e.g. "Stickers/Doge" for Resources/Stickers/Doge.asset
            return Resources.Load<Sprite>(path);
        }

        #endregion

        #region Buy Logic

        /// <summary>
        /// Used by the buy actions built in LoadBuyActionDictionary and by OnBuyDefault. Only
        /// providers of this type cause required items to be spent.
        /// </summary>
        private Provider defaultProvider = new DefaultProvider();

        public void OnBuyDefault(string packageId, PackageDTO packageDTO)
        {
            OnBuy(packageId, packageDTO, defaultProvider);
        }

        /// <summary>
        /// Hands the purchase to the provider and acts in its callback. Any provider that is a
        /// DefaultProvider, including subclasses, spends the required items on success; other
        /// providers only grant the rewards.
        /// </summary>
        public void OnBuy(
            string packageId,
            PackageDTO packageDTO,
            Provider provider)
        {
            Debug.Log($"[ShopPackageController] OnBuy Package ID: {packageId} | Using Provider: {provider.GetType().Name}");
            provider.Buy(packageId, (buyResult) =>
            {
                bool isSpendRequireItem = provider is DefaultProvider;
                if (buyResult.IsSuccess)
                {
                    OnBuySuccessed(packageId, packageDTO, isSpendRequireItem);
                }
                else
                {
                    OnBuyFailed(packageId);
                }
            });
        }

        private void OnBuyFailed(string packageId)
        {
            Debug.Log($"[ShopPackageController] OnBuyFailed Package ID: {packageId}");
            EventBus<OnBuyPackageFailedEvent>.Raise(new OnBuyPackageFailedEvent(packageId));
        }

        /// <summary>
        /// Rewards are granted before the required items are spent, and the purchase is recorded
        /// whether or not anything was spent.
        /// </summary>
        private void OnBuySuccessed(string packageId, PackageDTO packageDTO, bool isSpendRequireItem = true)
        {
            Debug.Log($"[ShopPackageController] OnBuySuccessed Package ID: {packageId}");
            ShopPackageData packageData = GetShopPackageData(packageId);
            RewardItemBuySuccessed(packageData);
            if (isSpendRequireItem)
            {
                SpendItemRequired(packageData, packageDTO);
            }

            LocatorService.GetInstance<UserShopPackageController>().PurchaseUserShopPackage(packageId);
        }

        /// <summary>
        /// A prefix with no matching manager counts as not enough: the null manager makes ?. yield
        /// null, and ?? turns that into false, so the buy is refused.
        /// </summary>
        private bool IsSpendRequiredItemValid(PackageDTO packageDTO)
        {
            string itemId = packageDTO.ItemId;
            int requiredQuantity = packageDTO.Amount;
            IShopData itemShopPackageManager =
                PrefixShopUtils.GetManagerTypeByPrefix(packageDTO.Prefix);
            return itemShopPackageManager?.IsEnough(itemId, requiredQuantity) ?? false;
        }

        /// <summary>
        /// Spends the full Amount once; an unknown prefix skips spending.
        /// </summary>
        private void SpendItemRequired(ShopPackageData packageData, PackageDTO packageDTO)
        {
            PrefixShopUtils.GetManagerTypeByPrefix(packageDTO.Prefix)
                ?.Spend(packageDTO.ItemId, packageDTO.Amount);
        }

        /// <summary>
        /// Each reward goes to the manager chosen by its prefix; rewards with an unknown prefix are
        /// skipped.
        /// </summary>
        private void RewardItemBuySuccessed(ShopPackageData packageData)
        {
            foreach (PackageDTO packageDTO in packageData.ShopPackageDTO.Value.RewardItems)
            {
                PrefixShopUtils.GetManagerTypeByPrefix(packageDTO.Prefix)
                    ?.Add(packageDTO.ItemId, packageDTO.Amount);
            }
        }

        #endregion

        /// <summary>
        /// Entries are cleared and IsInited is false before the release event is raised, so
        /// handlers see the emptied state. IsIniting is not touched.
        /// </summary>
        public void OnRelease()
        {
            shopPackages.Clear();
            shopPackageDataConfigs?.Release();
            shopPackageDataConfigs = null;
            resourcesShopPackageService = null;
            addressableShopPackageService = null;

            IsInited = false;
            EventBus<OnShopPackageReleaseEvent>.Raise(onShopPackageReleaseEvent);
        }
    }
}
