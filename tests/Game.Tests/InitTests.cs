/*
 * Checks that an InitBoostrapper added to a GameObject runs its init steps through the engine
 * loop. Boot clears the three user data controllers from LocatorService before adding the
 * component, then waits until init reports completion and the card and level data controllers are
 * inited. The test first checks that progress reads 0 before any tick. It then checks the loaded
 * data and the registered services, and that destroying the bootstrapper's GameObject unregisters
 * them after one tick.
 */
using FarmDesk.Gameplay.Feature.Card;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Harvest;
using JalleVik.Core.UISystem;
using JalleVik.CoreSystems.Init.InitBoostrapper;
using JalleVik.CoreSystems.MasterDatabase;
using JalleVik.CoreSystems.Settings;
using JalleVik.CoreSystems.UserProfile;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job G1's init part: the bootstrapper on a GameObject runs 004's init steps.</summary>
    public class InitTests : TestWorld
    {
        /// <summary>
        /// A clean world with fresh user data, then a bootstrapper that has run every step and whose
        /// card and level data have loaded.
        /// </summary>
        internal static InitBoostrapper Boot()
        {
            EngineLoop.Reset();
            // Each user data controller is released before the component is added, so this boot
            // cannot pick up an instance registered by an earlier test.
            LocatorService.ReleaseInstance<UserMasterDataController>();
            LocatorService.ReleaseInstance<UserProfileDataController>();
            LocatorService.ReleaseInstance<UserSettingDataController>();
            var boot = new GameObject("Boot").AddComponent<InitBoostrapper>();
            // Completion of init alone is not waited on; the card and level controllers must also
            // report IsInited before the counts below can be read.
            RunUntil(() => InitBoostrapper.IsInitCompleted
                && LocatorService.GetInstance<FarmCardDataController>().IsInited
                && LocatorService.GetInstance<FarmLevelDataController>().IsInited);
            return boot;
        }

        [Fact]
        public void Bootstrapper_RunsEveryStep_ProgressReachesOne_DataAndSessionReady_ReleasedOnDestroy()
        {
            EngineLoop.Reset();
            var boot = new GameObject("Boot").AddComponent<InitBoostrapper>();
            // The component has just been added and no tick has run yet, so no step has advanced
            // the progress.
            Assert.Equal(0f, InitBoostrapper.GetInitProgress());

            // Boot resets the loop again and builds a second bootstrapper; the variable now holds
            // that one, and it is the one destroyed at the end.
            boot = Boot();

            Assert.Equal(1f, InitBoostrapper.GetInitProgress());
            Assert.Equal(9, LocatorService.GetInstance<FarmCardDataController>().GetAllCards().Count);
            Assert.Equal(3, LocatorService.GetInstance<FarmLevelDataController>().GetAllLevels().Count);
            var fruits = LocatorService.GetInstance<HarvestFruitDataController>();
            Assert.True(fruits.IsInited);
            Assert.Equal("Lemon", fruits.GetFruitIcon(FruitType.Lemon).name);
            Assert.True(LocatorService.GetInstance<UserMasterDataController>().IsInited);
            Assert.True(LocatorService.GetInstance<UserProfileDataController>().IsInited);
            Assert.True(LocatorService.GetInstance<UserSettingDataController>().IsInited);
            Assert.True(LocatorService.IsRegistered<GameplaySession>());

            Object.Destroy(boot.gameObject);
            // One tick after Destroy is enough for the test to expect both registrations gone.
            EngineLoop.Tick();
            Assert.False(LocatorService.IsRegistered<GameplaySession>());
            Assert.False(LocatorService.IsRegistered<FarmCardDataController>());
        }
    }
}
