/*
 * Declares the farm card, farm level and harvest fruit steps as dependencies of this step. When it
 * initializes, it registers fresh gameplay runtime objects in LocatorService. Release removes the
 * same four types before calling the base release.
 */
using Cysharp.Threading.Tasks;
using FarmDesk.Gameplay.Feature.GameState;
using FarmDesk.Gameplay.Feature.Harvest;
using FarmDesk.Gameplay.Feature.Run;

namespace JalleVik.CoreSystems.Init.Global
{
    public class InitGameplayRuntime : InitBase
    {
        public InitGameplayRuntime()
        {
            AddDependency<InitFarmCard>();
            AddDependency<InitFarmLevel>();
            AddDependency<InitHarvestFruit>();
        }

        public override void OnInit()
        {
            // A new instance of each type is created on every OnInit. All four are registered
            // before base.OnInit runs, so whatever that call triggers can already fetch them.
            LocatorService.SetInstance(new GameplayLevelManager());
            LocatorService.SetInstance(new RunState());
            LocatorService.SetInstance(new RunManager());
            LocatorService.SetInstance(new GameplaySession());

            base.OnInit();
        }

        public override void OnRelease()
        {
            // Release follows the same order as registration. base.OnRelease comes last, after the
            // instances are gone.
            LocatorService.ReleaseInstance<GameplayLevelManager>();
            LocatorService.ReleaseInstance<RunState>();
            LocatorService.ReleaseInstance<RunManager>();
            LocatorService.ReleaseInstance<GameplaySession>();
            base.OnRelease();
        }
    }
}
