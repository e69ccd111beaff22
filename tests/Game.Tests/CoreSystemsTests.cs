/*
 * Tests the core controllers the way the game drives them. Each test builds controllers,
 * initialises them and changes their data, then builds a fresh controller of the same type whose
 * OnInit must read the saved values back. Catalogue controllers are set on LocatorService, their
 * InitAsync is started with Forget, and RunUntil drives it until IsInited turns true. Each
 * user-data controller is preceded by a freshly initialised UserMasterDataController, and the
 * wallet is set up before the shop; the helpers below keep that order. Purchase and failure events
 * are watched through EventBus bindings that are removed again in finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using JalleVik.Core.UISystem;
using JalleVik.CoreSystems.Currency;
using JalleVik.CoreSystems.Database.Services;
using JalleVik.CoreSystems.Database.Services.ResourceSOService;
using JalleVik.CoreSystems.GameLevels;
using JalleVik.CoreSystems.MasterDatabase;
using JalleVik.CoreSystems.ShopPackage;
using JalleVik.CoreSystems.Sticker;
using JalleVik.CoreSystems.UserProfile;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs C1..C7 and T2: the core systems as a caller of the library uses them. Catalogue data
    /// comes from tests/Game.Tests/Resources/SODatas; saved data goes to the test's own data folder,
    /// so a "new controller" below stands for the next launch of the game.
    /// </summary>
    public class CoreSystemsTests : TestWorld
    {
        // C1
        [Fact]
        public void BestRunStats_KeepTheHighestOfEach_AndANewControllerReadsThemBack()
        {
            // Two saves, each better in only one field. Level 5 beats 4 and revenue 500 beats 300,
            // so the stored best is level 5 from the first call and revenue 500 from the second:
            // each field is kept as its own maximum.
            var master = new UserMasterDataController();
            master.OnInit();
            master.SaveBestRunStats(5, 300);
            master.SaveBestRunStats(4, 500);

            var nextLaunch = new UserMasterDataController();
            nextLaunch.OnInit();

            Assert.Equal(5, nextLaunch.GetBestLevel());
            Assert.Equal(500, nextLaunch.GetBestRevenue());
        }

        // C2
        [Fact]
        public void Profile_CreatedOnFirstInit_RenamedTrimmedAndCut_AndReadBack()
        {
            // On a first init with nothing saved, the profile gets the default name, a
            // 32-character lowercase hex id and a positive first-use Unix time.
            var profile = new UserProfileDataController();
            profile.OnInit();
            string userId = profile.GetUserId();
            long firstUsed = profile.GetFirstUsedAtUnix();
            Assert.Equal("Player", profile.GetUsername());
            Assert.Matches("^[0-9a-f]{32}$", userId);
            Assert.True(firstUsed > 0);

            // The name is trimmed to "Farmer Joe" (10 characters) and cut to its first 8, "Farmer
            // J". The empty name that follows is not taken, so the observable still holds the
            // previous name.
            profile.SetUsername("  Farmer Joe  ");
            profile.SetUsername(string.Empty);
            Assert.Equal("Farmer J", profile.UsernameObservable.Value);

            // The id and first-use time must come back unchanged after the relaunch rather than
            // being made anew.
            var nextLaunch = new UserProfileDataController();
            nextLaunch.OnInit();

            Assert.Equal("Farmer J", nextLaunch.GetUsername());
            Assert.Equal(userId, nextLaunch.GetUserId());
            Assert.Equal(firstUsed, nextLaunch.GetFirstUsedAtUnix());

            // Released and initialised again, the same controller reads the saved profile back.
            nextLaunch.OnRelease();
            nextLaunch.OnInit();
            Assert.Equal(userId, nextLaunch.GetUserId());
        }

        // C3
        [Fact]
        public void CurrencyCatalogue_LoadsFromResources_WithSprites_AndCurrencyLocations()
        {
            var currencies = LoadCurrencyCatalogue();

            // SO_Unnamed has an empty id and is left out.
            Assert.Equal(new[] { "coin", "gem" }, currencies.GetAllCurrencyIds().OrderBy(id => id));
            // Catalogue values come from the SO assets: gem starts at 5 and its sprite asset is
            // named 1_gem.
            Assert.Equal(5, currencies.GetCurrencyById("gem").CurrencyDTO.Value.InitialValue);
            Assert.Equal("1_gem", currencies.GetSprite("gem").name);
            // A loader with no folder takes the asset's whole path.
            Assert.NotNull(new ResourceSOServiceGeneric<CurrencySO>().LoadOneSOResource("SODatas/Currencies/SO_Gem"));

            // The location catalogue is set on LocatorService before InitAsync, whose task is
            // dropped with Forget; RunUntil then drives the loop until IsInited is true.
            var locations = new CurrencyLocationController();
            LocatorService.SetInstance(locations);
            locations.InitAsync().Forget();
            RunUntil(() => locations.IsInited);

            // A location listed in the catalogue gives its currency ids, while one with no entry
            // gives null rather than an empty list.
            Assert.Equal(new[] { "coin", "gem" }, locations.GetCurrenciesAtLocation("MainMenu"));
            Assert.Null(locations.GetCurrenciesAtLocation("Shop"));
        }

        // C4
        [Fact]
        public void UserCurrency_StartsAtInitialValue_AddSpendSetAreSaved_AndChecked()
        {
            // Launch order for the wallet: currency catalogue, then master data, then the wallet.
            // With nothing saved, the wallet starts coin at the catalogue's 100.
            LoadCurrencyCatalogue();
            new UserMasterDataController().OnInit();
            var wallet = new UserCurrencyController();
            wallet.OnInit();
            Assert.Equal(100, Balance(wallet, "coin"));

            // 100 + 50 - 30 = 120 coins, and IsEnough is inclusive: 120 is enough, 121 is not. Gem
            // is set to 2 outright, not added to its starting 5.
            wallet.Add("coin", 50);
            wallet.Spend("coin", 30);
            wallet.Set("gem", 2);
            Assert.True(wallet.IsEnough("coin", 120));
            Assert.False(wallet.IsEnough("coin", 121));

            // A fresh master data controller is initialised before the next wallet, repeating the
            // launch order, so the wallet reads what the first one saved.
            new UserMasterDataController().OnInit();
            var nextLaunch = new UserCurrencyController();
            nextLaunch.OnInit();

            // A saved balance wins over the catalogue's starting amount.
            Assert.Equal(120, Balance(nextLaunch, "coin"));
            Assert.Equal(2, Balance(nextLaunch, "gem"));
        }

        // C5
        [Fact]
        public void GameLevels_SortedByIndex_FirstUnlockedByDefault_NextUnlockSaved()
        {
            // The assert expects level_01, level_02 and level_03 in exactly that order, the sort
            // by index the test name states.
            var levels = new GameLevelDataController();
            LocatorService.SetInstance(levels);
            levels.InitAsync().Forget();
            RunUntil(() => levels.IsInited);
            Assert.Equal(new[] { "level_01", "level_02", "level_03" }, levels.GetAllGameLevels().Select(l => l.GameLevelDTO.Value.LevelId));

            new UserMasterDataController().OnInit();
            // With no saved progress only the first level is unlocked. UnlockNextLevel on level_01
            // unlocks level_02 and nothing past it.
            var progress = new UserLevelUnlockedController();
            progress.OnInit();
            Assert.Equal("level_01", progress.GetHighestUnlockedLevelId());
            progress.UnlockNextLevel("level_01");

            new UserMasterDataController().OnInit();
            var nextLaunch = new UserLevelUnlockedController();
            nextLaunch.OnInit();

            Assert.Equal("level_02", nextLaunch.GetHighestUnlockedLevelId());
            Assert.False(nextLaunch.IsLevelUnlocked("level_03"));

            // A reset unlocks the first level again, and that unlock is saved with its record.
            nextLaunch.ResetAllUnlockedLevels();
            new UserMasterDataController().OnInit();
            var afterReset = new UserLevelUnlockedController();
            afterReset.OnInit();
            Assert.Equal("level_01", afterReset.GetHighestUnlockedLevelId());
            Assert.False(afterReset.IsLevelUnlocked("level_02"));
        }

        // C6
        [Fact]
        public void ShopPackage_BoughtThroughDefaultProvider_SpendsPrice_GrantsReward_OwnershipSaved()
        {
            // Coin is set to exactly the 80 the package costs. The buy leaves 0 coin and raises
            // gem from its starting 5 to 15, a reward of 10.
            var (wallet, shop, owned) = OpenShop();
            wallet.Set("coin", 80);
            bool purchasedWhenRaised = false;
            // The handler reads ownership at the moment the event is raised, so
            // purchasedWhenRaised shows whether the package is already marked owned when listeners
            // run.
            var binding = new EventBinding<OnUserShopPackagePurchasedEvent>(_ => purchasedWhenRaised = owned.IsPackagePurchased("pack_gems"));
            EventBus<OnUserShopPackagePurchasedEvent>.Register(binding);
            try
            {
                BuyWithFirstPrice(shop, "pack_gems");
            }
            finally
            {
                // Deregistering in finally removes the binding even if the buy throws, so it is
                // not left registered for later tests.
                EventBus<OnUserShopPackagePurchasedEvent>.Deregister(binding);
            }

            // Listeners of the purchase already see the package as bought.
            Assert.True(purchasedWhenRaised);

            Assert.Equal(0, Balance(wallet, "coin"));
            Assert.Equal(15, Balance(wallet, "gem"));
            Assert.True(owned.IsPackagePurchased("pack_gems"));
            // A fresh master data controller shows that both the ownership flag and the new gem
            // amount were saved, not just held in memory.
            var nextLaunch = new UserMasterDataController();
            nextLaunch.OnInit();
            Assert.True(nextLaunch.GetUserShopPackages().Single(p => p.ID == "pack_gems").IsPurchased);
            Assert.Equal(15, nextLaunch.GetUserCurrencies().Single(c => c.CurrencyId == "gem").Amount);
        }

        // C6
        [Fact]
        public void ShopPackage_RefusedWhenRequiredItemIsShort()
        {
            // 79 coins is one short of the 80 price. The failed-buy event is raised once and
            // nothing changes: coin stays 79, gem keeps its starting 5 and the package stays
            // unowned.
            var (wallet, shop, owned) = OpenShop();
            wallet.Set("coin", 79);
            int failures = 0;
            var binding = new EventBinding<OnBuyPackageFailedEvent>(_ => failures++);
            EventBus<OnBuyPackageFailedEvent>.Register(binding);
            try
            {
                BuyWithFirstPrice(shop, "pack_gems");
            }
            finally
            {
                EventBus<OnBuyPackageFailedEvent>.Deregister(binding);
            }

            Assert.Equal(1, failures);
            Assert.Equal(79, Balance(wallet, "coin"));
            Assert.Equal(5, Balance(wallet, "gem"));
            Assert.False(owned.IsPackagePurchased("pack_gems"));
        }

        // C7
        [Fact]
        public void Stickers_OwnedAndEquippedThroughHandedInStore_OneEquipped_OnlyWhenOwned()
        {
            var catalogue = new StickerDataController();
            LocatorService.SetInstance(catalogue);
            catalogue.InitAsync().Forget();
            RunUntil(() => catalogue.IsInited);
            Assert.NotNull(catalogue.GetSprite("sticker_cat"));

            // Both sticker controllers share this store, so it plays the part of the saved data
            // between launches.
            var store = new MemoryStickerStore();
            var stickers = new UserStickerController(store);
            stickers.OnInit();
            // Equipping a sticker that is not owned is ignored.
            stickers.EquipSticker("sticker_cat");
            Assert.False(stickers.IsEquipped("sticker_cat"));

            stickers.SetOwned("sticker_cat", true);
            stickers.SetOwned("sticker_dog", true);
            // Equipping dog after cat leaves only dog equipped, as the next launch shows: one
            // sticker is equipped at a time.
            stickers.EquipSticker("sticker_cat");
            stickers.EquipSticker("sticker_dog");

            var nextLaunch = new UserStickerController(store);
            nextLaunch.OnInit();
            Assert.True(nextLaunch.IsOwned("sticker_cat"));
            Assert.False(nextLaunch.IsEquipped("sticker_cat"));
            Assert.Equal("sticker_dog", nextLaunch.GetEquippedSticker().UserStickerDTO.Value.StickerId);
        }

        // T2
        [Fact]
        public void FileData_SecondSaveKeepsFirstUnlessOverwrite_EncryptedReadsBackOnNextLaunch()
        {
            // Without overwrite, the second save leaves the first one's data in place.
            ILocalDataService files = LocalDataServiceFactory.CreateFile();
            files.SaveData(new SaveSlot { Name = "first", Coins = 1 });
            files.SaveData(new SaveSlot { Name = "second", Coins = 2 });
            Assert.Equal("first", files.LoadData<SaveSlot>().Name);

            // With overwrite the data is replaced, and a fresh service reads the new list back.
            files.SaveData(new SaveSlot { Name = "third", Coins = 3, Items = { "pot" } }, overwrite: true);
            Assert.Equal(new[] { "pot" }, LocalDataServiceFactory.CreateFile().LoadData<SaveSlot>().Items);

            // The encrypted save is found under persistentDataPath as the type name plus .json.
            // Its text is read directly to check that the plain name is absent.
            files.SaveData(new SaveSlot { Name = "secret", Coins = 4 }, isEncrypt: true, overwrite: true);
            string raw = File.ReadAllText(Path.Combine(Application.persistentDataPath, nameof(SaveSlot) + ".json"));
            AssertEncryptedReadsBack(raw, LocalDataServiceFactory.CreateFile());

            // A subscriber of the initialized event can already save.
            var service = new FileDataService();
            service.OnInitialized += () => service.SaveData(new SaveSlot { Name = "at init" }, overwrite: true);
            // The handler saves from inside Init, so Init must raise OnInitialized only once the
            // service can save; the later load sees that record.
            service.Init();
            Assert.Equal("at init", service.LoadData<SaveSlot>().Name);
        }

        // T2
        [Fact]
        public void PlayerPrefsData_SecondSaveReplacesFirst_EncryptedReadsBackOnNextLaunch()
        {
            // Unlike the file service, PlayerPrefs storage replaces the first save without any
            // overwrite flag.
            ILocalDataService prefs = LocalDataServiceFactory.CreatePlayerPrefs();
            prefs.SaveData(new SaveSlot { Name = "first", Coins = 1 });
            prefs.SaveData(new SaveSlot { Name = "second", Coins = 2, Items = { "pot" } });
            SaveSlot loaded = LocalDataServiceFactory.CreatePlayerPrefs().LoadData<SaveSlot>();
            Assert.Equal("second", loaded.Name);
            Assert.Equal(new[] { "pot" }, loaded.Items);

            prefs.SaveData(new SaveSlot { Name = "secret", Coins = 4 }, isEncrypt: true);
            // The PlayerPrefs key is the type name, SaveSlot.
            AssertEncryptedReadsBack(PlayerPrefs.GetString(nameof(SaveSlot)), LocalDataServiceFactory.CreatePlayerPrefs());
        }

        /// <summary>
        /// The stored text must not contain the plain name, yet LoadData called with true on a
        /// fresh service must still give back the name and 4 coins.
        /// </summary>
        private static void AssertEncryptedReadsBack(string stored, ILocalDataService nextLaunch)
        {
            Assert.DoesNotContain("secret", stored);
            SaveSlot loaded = nextLaunch.LoadData<SaveSlot>(true);
            Assert.Equal("secret", loaded.Name);
            Assert.Equal(4, loaded.Coins);
        }

        /// <summary>
        /// Sets the currency catalogue on LocatorService, starts its InitAsync without awaiting it
        /// and drives RunUntil until IsInited, so later steps can look currencies up.
        /// </summary>
        private CurrencyDataController LoadCurrencyCatalogue()
        {
            var currencies = new CurrencyDataController();
            LocatorService.SetInstance(currencies);
            currencies.InitAsync().Forget();
            RunUntil(() => currencies.IsInited);
            return currencies;
        }

        /// <summary>
        /// Reads ValueCurrent of the wallet's data for that currency, the amount the tests compare
        /// against.
        /// </summary>
        private static int Balance(UserCurrencyController wallet, string currencyId)
        {
            return wallet.GetUserCurrencyData(currencyId).ValueCurrent.Value;
        }

        /// <summary>The init steps' order: catalogues, master data, user currency, then the shop.</summary>
        private (UserCurrencyController, ShopPackageController, UserShopPackageController) OpenShop()
        {
            LoadCurrencyCatalogue();
            new UserMasterDataController().OnInit();
            var wallet = new UserCurrencyController();
            LocatorService.SetInstance(wallet);
            wallet.OnInit();
            // PrefixShopUtils is used through static calls. It is cleared before the wallet is
            // registered for the "currency_" prefix, so nothing is left from an earlier test.
            PrefixShopUtils.ReleaseAllManagerTypes();
            PrefixShopUtils.Register("currency_", wallet);

            // The shop catalogue loads after the wallet is registered, and the ownership
            // controller comes last.
            var shop = new ShopPackageController();
            LocatorService.SetInstance(shop);
            shop.InitAsync().Forget();
            RunUntil(() => shop.IsInited);
            var owned = new UserShopPackageController();
            LocatorService.SetInstance(owned);
            owned.OnInit();
            return (wallet, shop, owned);
        }

        /// <summary>What a shop button does: run the package's buy action for its price option.</summary>
        private static void BuyWithFirstPrice(ShopPackageController shop, string packageId)
        {
            // The package's first required item stands for the price. GetActionOnBuy returns the
            // action for that price, which is then invoked with the package itself.
            ShopPackageData package = shop.GetShopPackageData(packageId);
            PackageDTO price = package.ShopPackageDTO.Value.RequireItems[0];
            package.GetActionOnBuy(price)(package);
        }

        /// <summary>
        /// Items starts as an empty list so that an object initializer like Items = { "pot" } can
        /// add to it. Such a collection initializer adds to the existing list and would throw on
        /// null.
        /// </summary>
        public class SaveSlot
        {
            public string Name;
            public int Coins;
            public List<string> Items = new List<string>();
        }

        /// <summary>The store a caller hands in: keeps copies, as a real store keeps saved records.</summary>
        private class MemoryStickerStore : IUserStickerDataStore
        {
            /// <summary>
            /// Every load and save goes through Copy, so changes a controller makes to loaded
            /// records reach the store only when they are saved again.
            /// </summary>
            private readonly List<UserStickerDTO> saved = new List<UserStickerDTO>();

            public List<UserStickerDTO> LoadUserStickers() => this.saved.Select(Copy).ToList();

            public void SaveUserSticker(UserStickerDTO userSticker)
            {
                // Deleting by id first keeps one record per sticker.
                this.DeleteUserSticker(userSticker.StickerId);
                this.saved.Add(Copy(userSticker));
            }

            public void SaveUserStickers(List<UserStickerDTO> userStickers)
            {
                // The whole list is replaced, so stickers missing from the argument are dropped.
                this.saved.Clear();
                this.saved.AddRange(userStickers.Select(Copy));
            }

            public void DeleteUserSticker(string stickerId) => this.saved.RemoveAll(s => s.StickerId == stickerId);

            public void DeleteUserStickers() => this.saved.Clear();

            private static UserStickerDTO Copy(UserStickerDTO dto)
            {
                return new UserStickerDTO { StickerId = dto.StickerId, IsOwned = dto.IsOwned, IsEquipped = dto.IsEquipped };
            }
        }
    }
}
