/*
 * Drives the game's top-level flow from one bootstrap component. Once base init finishes it ends
 * the splash and shows the main menu. Starting a run loads the gameplay scene group, initializes
 * card, fruit and level data, starts a session and opens the gameplay screens. Those screens
 * report changes through RefreshGameplayHud, which reads the level state and routes to the card
 * reward, the run-won result or a delayed game-over result, while two flags keep one run from
 * opening its result twice. Services are fetched from LocatorService on every access, and audio
 * volumes are clamped, saved and pushed to the AudioManager.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Hand;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Run;
using FarmDesk.Gameplay.Feature.Scoring;
using JalleVik.CoreSystems.MasterDatabase;
using JalleVik.Core.UISystem;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.Framework.Core.AudioSystem;
using JalleVik.CoreSystems.SceneSystem;
using JalleVik.CoreSystems.Settings;
using JalleVik.Module.UISystem.CardReward;
using JalleVik.Module.UISystem.Compost;
using JalleVik.Module.UISystem.DeckList;
using JalleVik.Module.UISystem.ComboList;
using JalleVik.Module.UISystem.GameplayCards;
using JalleVik.Module.UISystem.GameplayHUD;
using JalleVik.Module.UISystem.MainMenuHUB;
using JalleVik.Module.UISystem.RunResult;
using JalleVik.Module.UISystem.Setting;
using JalleVik.Module.UISystem.Splash;
using UnityEngine;

/// <summary>
/// Only one bootstrapper per GameObject; Awake also registers it as the locator's mono instance of
/// this type.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("FarmDesk/InitSystem/GameGlobalBoostrapper")]
public class GameGlobalBoostrapper : JalleVik.CoreSystems.Init.InitBoostrapper.InitBoostrapper
{
    /// <summary>
    /// Controller xử lí dữ liệu card dùng cho gameplay.
    /// </summary>
    private FarmCardDataController CardDataController => LocatorService.GetInstance<FarmCardDataController>();

    /// <summary>
    /// Controller xử lí dữ liệu harvest fruit dùng cho gameplay.
    /// </summary>
    private HarvestFruitDataController HarvestFruitDataController => LocatorService.GetInstance<HarvestFruitDataController>();

    /// <summary>
    /// Controller xử lí dữ liệu màn chơi dùng cho gameplay.
    /// </summary>
    private FarmLevelDataController LevelDataController => LocatorService.GetInstance<FarmLevelDataController>();

    /// <summary>
    /// Manager điều phối state màn chơi và hand.
    /// </summary>
    private GameplayLevelManager GameplayLevelManager => LocatorService.GetInstance<GameplayLevelManager>();

    /// <summary>
    /// Session giữ toàn bộ card data/runtime cho hand, deck, discard.
    /// </summary>
    private GameplaySession GameplaySession => LocatorService.GetInstance<GameplaySession>();

    /// <summary>
    /// Runtime state giữ thông tin run đang chơi.
    /// </summary>
    private RunState RunState => LocatorService.GetInstance<RunState>();

    /// <summary>
    /// Controller dùng lưu kết quả chơi cao nhất của người dùng.
    /// </summary>
    private UserMasterDataController MasterDataController => LocatorService.GetInstance<UserMasterDataController>();

    /// <summary>
    /// Có show màn ngoài cùng khi load hay không.
    /// </summary>
    [SerializeField, Header("GAME FLOW")]
    private bool showSplashOnLoad = true;

    /// <summary>
    /// Kết quả hiện tại da hien.
    /// </summary>
    private bool isRunResultShown;

    /// <summary>
    /// Màn kết quả fail có đang đợi delay trước khi hiện hay không.
    /// </summary>
    private bool isGameOverDelayRunning;

    /// <summary>
    /// Registers this component so other code can reach it through LocatorService.GetMonoInstance;
    /// OnDestroy releases the registration.
    /// </summary>
    protected void Awake()
    {
        LocatorService.SetMonoInstance<GameGlobalBoostrapper>(this);
    }

    /// <summary>
    /// Được gọi khi bắt đầu load. Chỉ show splash, chưa ẩn loading.
    /// </summary>
    protected override void OnLoadStart()
    {
        // When false, no splash is requested here; DoAfterInitCompleted still looks for the splash
        // GUI and shows the main menu straight away if none is returned.
        if (this.showSplashOnLoad)
        {
            UIManager.Instance.Show(UIConfig.Splash.Id);
        }

        // The splash is requested before the base load work starts.
        base.OnLoadStart();
    }

    /// <summary>
    /// Được gọi sau khi init xong. Splash sẽ đóng và mở màn chính.
    /// </summary>
    protected override void DoAfterInitCompleted()
    {
        base.DoAfterInitCompleted();
        // Runs before ShowMainMenu so the saved volumes are already in effect when the menu's
        // background music starts.
        this.ApplySavedAudioSettings();

        var splash = UIManager.Instance.GetGUI<UISplash>(UIConfig.Splash.Id);
        if (splash != null)
        {
            // EndSplash takes a callback, so the menu opens only after the splash has finished;
            // the return keeps ShowMainMenu from running a second time below.
            splash.EndSplash(() =>
            {
                UIManager.Instance.Hide(UIConfig.Splash.Id);
                this.ShowMainMenu();
            });
            return;
        }

        // No splash screen was found, so the menu is shown at once.
        this.ShowMainMenu();
    }

    /// <summary>
    /// Load scene group gameplay mà không unload scene groups cũ.
    /// </summary>
    private async UniTask LoadGameplaySceneGroupAsync()
    {
        var sceneGroupManager = LocatorService.GetMonoInstance<SceneGroupManager>();
        if (sceneGroupManager == null)
        {
            Debug.LogWarning($"[{nameof(GameGlobalBoostrapper)}] Cannot load GAMEPLAY scene group. Missing SceneGroupManager.");
            return;
        }

        // The wait also ends if the manager reference compares equal to null, and the check that
        // follows then stops the load.
        if (!sceneGroupManager.IsInitialized)
        {
            await UniTask.WaitUntil(() => sceneGroupManager == null || sceneGroupManager.IsInitialized);
        }

        if (sceneGroupManager == null)
        {
            return;
        }

        // A missing group entry and an empty SceneGroup value both log a warning and return
        // normally, so StartRunAsync still goes on to initialize data.
        var sceneGroupData = sceneGroupManager.GetSceneGroupData(SceneGroupContainer.GameplayGroupName);
        var sceneGroup = sceneGroupData?.SceneGroup.Value;
        if (sceneGroup == null)
        {
            Debug.LogWarning($"[{nameof(GameGlobalBoostrapper)}] Cannot load scene group: {SceneGroupContainer.GameplayGroupName}");
            return;
        }

        // The manager's own loading-progress reporter is passed in for this load.
        await sceneGroupManager.LoadSceneGroupAsync(sceneGroup, sceneGroupManager.GetLoadingProgress());
    }

    /// <summary>
    /// Ẩn các màn gameplay và mở main menu.
    /// </summary>
    public void ShowMainMenu()
    {
        // Every gameplay-side screen is hidden first, so this works both at boot and when
        // returning from a run.
        UIManager.Instance.Hide(UIConfig.MainGameplay.Id);
        UIManager.Instance.Hide(UIConfig.GameplayCards.Id);
        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.RunResult.Id);
        UIManager.Instance.Show(UIConfig.MainMenuHUB.Id, new UIMainMenuHUB.Data
        {
            OnClickSettingButtonAction = ShowSetting,
            OnClickStartButtonAction = StartRun
        });

        // The null-conditional call skips the music when no AudioManager is registered.
        LocatorService.GetMonoInstance<AudioManager>()?.PlayBackgroundMusic(AudioConfig.MusicSoundStart);
    }

    private void StartRun()
    {
        // The button callback cannot await, so the async run start is fired and not awaited.
        this.StartRunAsync().Forget();
    }

    private async UniTaskVoid StartRunAsync()
    {
        // Cleared so the result screen of the new run is allowed to open.
        this.isRunResultShown = false;
        UIManager.Instance.Hide(UIConfig.RunResult.Id);
        await this.LoadGameplaySceneGroupAsync();

        // Controllers are initialized one after another once the scenes are loaded; level data
        // comes last because GetFirstLevel reads from it.
        await this.CardDataController.InitAsync();
        await this.HarvestFruitDataController.InitAsync();
        await this.LevelDataController.InitAsync();

        var firstLevel = this.LevelDataController.GetFirstLevel();
        if (firstLevel == null)
        {
            // With no first level the run is not started and StartLevel is never reached, so the
            // main menu stays visible.
            Debug.LogWarning($"[{nameof(GameGlobalBoostrapper)}] Cannot start run. Missing FarmLevelSO data.");
            return;
        }

        // The session is reset before StartLevel so the HUD data built there reads the new run's
        // state.
        this.GameplaySession.StartRun();
        this.StartLevel(firstLevel);
    }

    private void StartLevel(FarmLevelData levelData)
    {
        // Clears the menu and any overlays left from the previous level or reward step.
        UIManager.Instance.Hide(UIConfig.MainMenuHUB.Id);
        UIManager.Instance.Hide(UIConfig.CardReward.Id);
        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.DeckList.Id);
        UIManager.Instance.Hide(UIConfig.ComboList.Id);

        // Level is 1-based: CurrentLevelIndex 0 shows as 1, and a missing RunState also gives 1.
        // LevelLabel is null when levelData or its DTO value is null. The button callbacks route
        // HUD clicks back into this class.
        var data = new UIMainGameplay.Data
        {
            Level = (RunState?.CurrentLevelIndex ?? 0) + 1,
            LevelLabel = levelData != null ? levelData.LevelDTO.Value?.DisplayName : null,
            ScoreCurrent = GameplayLevelManager.LevelState.CurrentMoney,
            ScoreTarget = GameplayLevelManager.LevelState.MoneyTarget,
            Turn = GameplayLevelManager.LevelState.CurrentDay,
            MaxTurn = GameplayLevelManager.LevelState.MaxDay,
            CompostRemaining = GameplayLevelManager.LevelState.CompostRemaining,
            DeckCount = GameplaySession.DrawPileCount,
            MomentumLevel = GameplaySession.MomentumLevel,
            MaxMomentumLevel = MomentumState.MaxLevel,
            BasketCapacity = GameplayLevelManager.LevelState.BasketCapacity,
            BasketFruits = GameplaySession.BasketFruits,
            GetFruitIcon = HarvestFruitDataController.GetFruitIcon,
            OnSettingButtonClicked = ShowSetting,
            OnSellButtonClicked = SellHarvestFromGameplayCards,
            OnCompostButtonClicked = ShowCompost,
            OnEndDayButtonClicked = EndDay,
            OnDeckListButtonClicked = ShowDeckList,
            OnComboListButtonClicked = ShowComboList
        };

        UIManager.Instance.Show(UIConfig.MainGameplay.Id, data);
        // The screen is fetched after Show so the same data can be passed to it directly and its
        // DeckButtonRect handed to the cards screen; if the lookup fails, DeckButtonTarget is
        // null.
        var mainGameplay = UIManager.Instance.GetGUI<UIMainGameplay>(UIConfig.MainGameplay.Id);
        mainGameplay?.Show(data);
        // GetHarvestTarget looks the main screen up on each call rather than capturing it now.
        // OnCardsChanged points at RefreshGameplayHud, so every card action also runs the win and
        // bankruptcy checks.
        UIManager.Instance.Show(UIConfig.GameplayCards.Id, new UIGameplayCards.Data
        {
            Session = GameplaySession,
            DeckButtonTarget = mainGameplay?.DeckButtonRect,
            GetHarvestTarget = () => UIManager.Instance.GetGUI<UIMainGameplay>(UIConfig.MainGameplay.Id)?.HarvestFruitContainerRect,
            GetFruitIcon = HarvestFruitDataController.GetFruitIcon,
            OnCardsChanged = RefreshGameplayHud
        });

        // Syncs the HUD once both screens are up.
        this.RefreshGameplayHud();
        LocatorService.GetMonoInstance<AudioManager>()?.PlayBackgroundMusic(AudioConfig.MusicGameplay);
    }

    private void SellHarvestFromGameplayCards()
    {
        // The HUD's sell button acts on the cards screen; nothing happens if that screen is not
        // found.
        UIManager.Instance.GetGUI<UIGameplayCards>(UIConfig.GameplayCards.Id)
            ?.TrySellHarvest();
    }

    /// <summary>
    /// Pushes compost, deck, momentum and basket values to the HUD, then checks the level outcome.
    /// Target reached is tested before bankruptcy, so a state that is both counts as reached.
    /// Returns early, with no outcome check, when the main screen is missing.
    /// </summary>
    private void RefreshGameplayHud()
    {
        var mainGameplay = UIManager.Instance.GetGUI<UIMainGameplay>(UIConfig.MainGameplay.Id);
        if (mainGameplay == null)
        {
            return;
        }

        mainGameplay.SetCompostRemaining(GameplayLevelManager.LevelState.CompostRemaining);
        mainGameplay.SetDeckCount(GameplaySession.DrawPileCount);
        mainGameplay.SetMomentum(GameplaySession.MomentumLevel);
        mainGameplay.SetHarvestFruits(GameplaySession.BasketFruits);
        if (GameplayLevelManager.LevelState.IsTargetReached)
        {
            // Uses the progress result the session stored for its last step rather than computing
            // a new one.
            this.HandleRunProgress(GameplaySession.LastRunProgressResult);
        }
        else if (GameplayLevelManager.LevelState.IsBankrupt)
        {
            // Repeated refreshes during the fail delay are ignored by the guard flags inside that
            // method.
            this.ShowGameOverResultAfterFailDelay().Forget();
        }
    }

    private void HandleRunProgress(RunProgressResult result)
    {
        // Only these two states act here; PlayingLevel is handled by ChooseReward, which starts
        // the next level.
        switch (result.State)
        {
            case RunFlowState.ChoosingReward:
                this.ShowCardReward(result);
                break;
            case RunFlowState.RunWon:
                this.ShowRunCompletedResult(result);
                break;
        }
    }

    /// <summary>
    /// The cards and compost screens are closed while the main HUD stays up behind the reward
    /// choice.
    /// </summary>
    private void ShowCardReward(RunProgressResult result)
    {
        LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX(AudioConfig.SFXTargetCompleted);

        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.GameplayCards.Id);
        UIManager.Instance.Show(UIConfig.CardReward.Id, new UICardReward.Data
        {
            RewardCards = result.RewardChoices,
            OnRewardChosen = ChooseReward
        });
    }

    /// <summary>
    /// The session turns the chosen card into a new progress result: ChoosingReward shows the
    /// reward again, RunWon shows the result, and PlayingLevel starts the level that
    /// LevelDataController.ChosenLevel returns.
    /// </summary>
    private void ChooseReward(FarmCardData rewardCard)
    {
        UIManager.Instance.Hide(UIConfig.CardReward.Id);

        var result = this.GameplaySession.ChooseReward(rewardCard);
        this.HandleRunProgress(result);
        if (result.State == RunFlowState.PlayingLevel)
        {
            this.StartLevel(LevelDataController.ChosenLevel);
        }
    }

    private void ShowRunCompletedResult(RunProgressResult result)
    {
        // Guards against a second result screen when refreshes repeat after the run is already
        // won.
        if (this.isRunResultShown)
        {
            return;
        }

        this.isRunResultShown = true;

        LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX(AudioConfig.SFXGameWin);

        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.GameplayCards.Id);
        // LevelReached is 1-based from the result's index, and the best values come from the
        // result rather than being saved here as in the game-over path.
        UIManager.Instance.Show(UIConfig.RunResult.Id, new UIRunResult.Data
        {
            LevelReached = result.CurrentLevelIndex + 1,
            CompletedDays = result.TotalDaysUsed,
            TotalMoney = result.CurrentMoney,
            ComboCount = result.ComboCount,
            FruitHarvestedCount = result.FruitHarvestedCount,
            BestLevel = result.BestLevel,
            BestRevenue = result.BestRevenue,
            OnRetry = RetryRun,
            OnMainMenu = EndRunToMainMenu
        });
    }
    /// <summary>
    /// When TryEndDay returns false nothing changes and no sound plays.
    /// </summary>
    private void EndDay()
    {
        if (!this.GameplaySession.TryEndDay())
        {
            return;
        }

        LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX(AudioConfig.SFXCollectCoin);
        // The cards screen is rebuilt after the session has advanced the day, and the HUD refresh
        // then checks whether the new state ends the level.
        UIManager.Instance.GetGUI<UIGameplayCards>(UIConfig.GameplayCards.Id)?.RefreshAll();
        this.RefreshGameplayHud();
    }

    private void ShowCompost()
    {
        // MaxSelection passes the compost manager's per-compost limit to the screen, which
        // receives the hand cards to choose from.
        UIManager.Instance.Show(UIConfig.Compost.Id, new UICompost.Data
        {
            HandCards = this.GameplaySession.HandCards,
            MaxSelection = this.GameplayLevelManager.CompostManager.MaxCardsPerCompost,
            OnConfirm = ConfirmCompost,
            OnClose = HideCompost
        });
    }

    /// <summary>
    /// On failure the compost screen stays open, a sound plays and the result's error message is
    /// logged. On success the screen closes, the cards are rebuilt, and the count left is set from
    /// the result before the full HUD refresh.
    /// </summary>
    private void ConfirmCompost(IReadOnlyList<CardInstance> selectedCards)
    {
        var compostResult = this.GameplaySession.TryCompost(selectedCards);
        if (!compostResult.IsSuccess)
        {
            LocatorService.GetMonoInstance<AudioManager>()?.PlaySFX(AudioConfig.SFXMergeItem);
            Debug.LogWarning($"[{nameof(GameGlobalBoostrapper)}] Compost failed: {compostResult.ErrorMessage}");
            return;
        }

        this.HideCompost();
        UIManager.Instance.GetGUI<UIGameplayCards>(UIConfig.GameplayCards.Id)?.RefreshAll();
        UIManager.Instance.GetGUI<UIMainGameplay>(UIConfig.MainGameplay.Id)?.SetCompostRemaining(compostResult.CompostRemaining);
        this.RefreshGameplayHud();
    }

    private void HideCompost()
    {
        UIManager.Instance.Hide(UIConfig.Compost.Id);
    }

    /// <summary>
    /// Saved volumes are pushed to the AudioManager before the screen opens, so playback matches
    /// the slider values it receives.
    /// </summary>
    private void ShowSetting()
    {
        this.ApplySavedAudioSettings();
        UIManager.Instance.Show(UIConfig.Settings.Id, this.CreateSettingData());
    }

    private void ShowDeckList()
    {
        // Lists only the draw pile; the screen hides itself through the close callback.
        UIManager.Instance.Show(UIConfig.DeckList.Id, new UIDeckList.Data
        {
            Cards = this.GameplaySession.DrawPileCards,
            OnClose = () => UIManager.Instance.Hide(UIConfig.DeckList.Id)
        });
    }

    private void ShowComboList()
    {
        UIManager.Instance.Show(UIConfig.ComboList.Id, new UIComboList.Data
        {
            Formula = CreateComboFormulaText(),
            Combos = CreateComboInfos(),
            FruitValues = CreateFruitValueInfos(),
            GetFruitIcon = HarvestFruitDataController.GetFruitIcon,
            OnClose = () => UIManager.Instance.Hide(UIConfig.ComboList.Id)
        });
    }

    /// <summary>
    /// A fixed rich-text string for display; nothing here computes money from it.
    /// </summary>
    private static string CreateComboFormulaText()
    {
        return "<b><color=#2E8B57>Harvest Money</color></b> = Fruit Value + Combo Bonus" +
               "\n<b><color=#7B4DFF>Final Money</color></b> = Harvest Money x Combo x Momentum";
    }

    /// <summary>
    /// Static display data for the combo list, from the five-fruit combos down to the loose
    /// harvest. The fruit arrays are examples, and the trailing numbers are literals passed as
    /// written to ComboInfo rather than read from ComboEvaluator.
    /// </summary>
    private static List<UIComboList.ComboInfo> CreateComboInfos()
    {
        return new List<UIComboList.ComboInfo>
        {
            new UIComboList.ComboInfo(ComboType.Orchard, "Orchard", "5 same fruits", new[]
            {
                FruitType.Strawberry,
                FruitType.Strawberry,
                FruitType.Strawberry,
                FruitType.Strawberry,
                FruitType.Strawberry
            }, 12, 4f),
            new UIComboList.ComboInfo(ComboType.FullBasket, "Full Basket", "3 fruits + 2 fruits", new[]
            {
                FruitType.Watermelon,
                FruitType.Watermelon,
                FruitType.Watermelon,
                FruitType.Lemon,
                FruitType.Lemon
            }, 8, 3f),
            new UIComboList.ComboInfo(ComboType.Trio, "Trio", "3 same fruits", new[]
            {
                FruitType.Blueberry,
                FruitType.Blueberry,
                FruitType.Blueberry
            }, 6, 2.5f),
            new UIComboList.ComboInfo(ComboType.TwoPairs, "Two Pairs", "2 fruits + 2 fruits", new[]
            {
                FruitType.Tomato,
                FruitType.Tomato,
                FruitType.Lemon,
                FruitType.Lemon
            }, 4, 2f),
            new UIComboList.ComboInfo(ComboType.Pair, "Pair", "2 same fruits", new[]
            {
                FruitType.Strawberry,
                FruitType.Strawberry
            }, 2, 1.5f),
            new UIComboList.ComboInfo(ComboType.LooseHarvest, "Loose Harvest", "Any harvest", new[]
            {
                FruitType.Strawberry,
                FruitType.Lemon,
                FruitType.Blueberry,
                FruitType.Tomato,
                FruitType.Strawberry
            }, 0, 1f)
        };
    }

    /// <summary>
    /// Base values are read from a new ComboEvaluator each time the list opens, covering five fruit
    /// types.
    /// </summary>
    private static List<UIComboList.FruitValueInfo> CreateFruitValueInfos()
    {
        var evaluator = new ComboEvaluator();

        return new List<UIComboList.FruitValueInfo>
        {
            new UIComboList.FruitValueInfo(FruitType.Strawberry, evaluator.GetFruitBaseValue(FruitType.Strawberry)),
            new UIComboList.FruitValueInfo(FruitType.Blueberry, evaluator.GetFruitBaseValue(FruitType.Blueberry)),
            new UIComboList.FruitValueInfo(FruitType.Lemon, evaluator.GetFruitBaseValue(FruitType.Lemon)),
            new UIComboList.FruitValueInfo(FruitType.Tomato, evaluator.GetFruitBaseValue(FruitType.Tomato)),
            new UIComboList.FruitValueInfo(FruitType.Watermelon, evaluator.GetFruitBaseValue(FruitType.Watermelon))
        };
    }

    /// <summary>
    /// Falls back to 1f for both volumes when the settings controller is not registered; the stored
    /// values are passed without clamping.
    /// </summary>
    private UISetting.Data CreateSettingData()
    {
        var userSettingController = LocatorService.GetInstance<UserSettingDataController>();
        return new UISetting.Data
        {
            BackgroundVolume = userSettingController?.GetMusicVolume() ?? 1f,
            SoundVolume = userSettingController?.GetSoundVolume() ?? 1f,
            OnBackgroundVolumeChanged = SetBackgroundMusicVolume,
            OnSoundVolumeChanged = SetSoundVolume
        };
    }

    /// <summary>
    /// Clears the fail-delay flag and hides every gameplay screen, then waits for the gameplay
    /// scene group to unload before showing the menu. isRunResultShown stays set until
    /// StartRunAsync or RetryRun clears it.
    /// </summary>
    private async void EndRunToMainMenu()
    {
        this.isGameOverDelayRunning = false;
        UIManager.Instance.Hide(UIConfig.MainGameplay.Id);
        UIManager.Instance.Hide(UIConfig.GameplayCards.Id);
        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.DeckList.Id);
        UIManager.Instance.Hide(UIConfig.ComboList.Id);
        UIManager.Instance.Hide(UIConfig.RunResult.Id);
        await this.UnloadGameplaySceneGroupAsync();
        this.ShowMainMenu();
    }

    private async UniTask UnloadGameplaySceneGroupAsync()
    {
        var sceneGroupManager = LocatorService.GetMonoInstance<SceneGroupManager>();
        if (sceneGroupManager == null)
        {
            Debug.LogWarning($"[{nameof(GameGlobalBoostrapper)}] Cannot unload GAMEPLAY scene group. Missing SceneGroupManager.");
            return;
        }

        if (!sceneGroupManager.IsInitialized)
        {
            await UniTask.WaitUntil(() => sceneGroupManager == null || sceneGroupManager.IsInitialized);
        }

        if (sceneGroupManager == null)
        {
            return;
        }

        // The unload is cancelled if this component is destroyed.
        await sceneGroupManager.UnloadSceneGroupAsync(SceneGroupContainer.GameplayGroupName, this.GetCancellationTokenOnDestroy());
    }

    /// <summary>
    /// Restarts at the first level without reloading scenes or calling the controllers' InitAsync
    /// again. MainGameplay is not hidden because StartLevel shows it again with fresh data.
    /// </summary>
    private void RetryRun()
    {
        this.isRunResultShown = false;
        this.isGameOverDelayRunning = false;
        UIManager.Instance.Hide(UIConfig.RunResult.Id);
        UIManager.Instance.Hide(UIConfig.CardReward.Id);
        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.DeckList.Id);
        UIManager.Instance.Hide(UIConfig.ComboList.Id);
        UIManager.Instance.Hide(UIConfig.GameplayCards.Id);

        var firstLevel = this.LevelDataController.GetFirstLevel();
        if (firstLevel == null)
        {
            Debug.LogWarning($"[{nameof(GameGlobalBoostrapper)}] Cannot retry run. Missing FarmLevelSO data.");
            return;
        }

        this.GameplaySession.StartRun();
        this.StartLevel(firstLevel);
    }

    /// <summary>
    /// Ends a failed run once. The current level's days are recorded before EndRun so the totals
    /// include the failed level, and best stats are saved before the best values are read for
    /// display.
    /// </summary>
    private void ShowGameOverResult()
    {
        if (this.isRunResultShown)
        {
            return;
        }

        this.isRunResultShown = true;
        this.isGameOverDelayRunning = false;
        this.RunState?.RecordLevelDays(this.RunState.CurrentLevelIndex, this.GameplayLevelManager.LevelState.CurrentDay);
        this.RunState?.EndRun();

        // Example: a run that fails on index 2 reports level 3; with no RunState it reports 1, and
        // money falls back to the level state.
        var levelReached = (this.RunState?.CurrentLevelIndex ?? 0) + 1;
        var totalMoney = this.RunState?.CurrentMoney ?? this.GameplayLevelManager.LevelState.CurrentMoney;
        this.MasterDataController?.SaveBestRunStats(levelReached, totalMoney);

        UIManager.Instance.Hide(UIConfig.Compost.Id);
        UIManager.Instance.Hide(UIConfig.GameplayCards.Id);
        UIManager.Instance.Show(UIConfig.RunResult.Id, new UIRunResult.Data
        {
            LevelReached = levelReached,
            CompletedDays = this.RunState?.TotalDaysUsed ?? this.GameplayLevelManager.LevelState.CurrentDay,
            TotalMoney = totalMoney,
            ComboCount = this.RunState?.ComboCount ?? 0,
            FruitHarvestedCount = this.RunState?.FruitHarvestedCount ?? 0,
            BestLevel = this.MasterDataController?.GetBestLevel() ?? levelReached,
            BestRevenue = this.MasterDataController?.GetBestRevenue() ?? totalMoney,
            OnRetry = RetryRun,
            OnMainMenu = EndRunToMainMenu
        });
    }

    /// <summary>
    /// Ignored while a result is shown or a delay is already running. The fail marker stays visible
    /// for 2000 ms before the result opens; destroying this component cancels the wait, so the rest
    /// does not run.
    /// </summary>
    private async UniTaskVoid ShowGameOverResultAfterFailDelay()
    {
        if (this.isRunResultShown || this.isGameOverDelayRunning)
        {
            return;
        }

        this.isGameOverDelayRunning = true;
        UIManager.Instance.GetGUI<UIMainGameplay>(UIConfig.MainGameplay.Id)
            ?.SetFailVisible(true);

        await UniTask.Delay(2000, cancellationToken: this.GetCancellationTokenOnDestroy());

        UIManager.Instance.GetGUI<UIMainGameplay>(UIConfig.MainGameplay.Id)
            ?.SetFailVisible(false);
        this.ShowGameOverResult();
    }

    /// <summary>
    /// Does nothing unless both the settings controller and the AudioManager are registered.
    /// Volumes are clamped to 0..1 and a volume of 0 turns that channel off: a stored 1.3 becomes
    /// 1, and -0.2 becomes 0 with the channel off.
    /// </summary>
    private void ApplySavedAudioSettings()
    {
        var userSettingController = LocatorService.GetInstance<UserSettingDataController>();
        var audioManager = LocatorService.GetMonoInstance<AudioManager>();
        if (userSettingController == null || audioManager == null)
        {
            return;
        }

        var musicVolume = Mathf.Clamp01(userSettingController.GetMusicVolume());
        var soundVolume = Mathf.Clamp01(userSettingController.GetSoundVolume());

        audioManager.SetOnMusic(musicVolume > 0f);
        audioManager.OnChangeMusicVolume(musicVolume);
        audioManager.SetOnSound(soundVolume > 0f);
        audioManager.OnChangeSFXVolume(soundVolume);
    }

    /// <summary>
    /// The clamped value is saved even when no AudioManager is registered; playback is then left
    /// unchanged.
    /// </summary>
    private void SetBackgroundMusicVolume(float volume)
    {
        volume = Mathf.Clamp01(volume);
        LocatorService.GetInstance<UserSettingDataController>()?.SetMusicVolume(volume);

        var audioManager = LocatorService.GetMonoInstance<AudioManager>();
        if (audioManager == null)
        {
            return;
        }

        audioManager.SetOnMusic(volume > 0f);
        audioManager.OnChangeMusicVolume(volume);
    }

    /// <summary>
    /// Same order as the music setter: clamp, save, then switch and set the SFX channel.
    /// </summary>
    private void SetSoundVolume(float volume)
    {
        volume = Mathf.Clamp01(volume);
        LocatorService.GetInstance<UserSettingDataController>()?.SetSoundVolume(volume);

        var audioManager = LocatorService.GetMonoInstance<AudioManager>();
        if (audioManager == null)
        {
            return;
        }

        audioManager.SetOnSound(volume > 0f);
        audioManager.OnChangeSFXVolume(volume);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Releases the locator entry taken in Awake so later lookups do not return this destroyed
        // component.
        LocatorService.ReleaseMonoInstance<GameGlobalBoostrapper>();
    }

}
