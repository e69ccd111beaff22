/*
 * Drives the game through a PlayerHost that prints its screens to a StringWriter, with typed lines
 * such as "show", "click", "slide" and "wait". Launch resets the engine loop and releases the
 * settings controller before booting, so each launch reads the settings afresh. Run clears the
 * writer before each line, so each result holds only that line's output. The tests check the
 * splash giving way to the main menu and its music. They also check that slider values are applied
 * to the AudioManager and restored on a second launch, and the close and open animations of the
 * scene transition.
 */
using System.IO;
using System.Linq;
using JalleVik.Core.UISystem;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.CoreSystems.Init.InitBoostrapper;
using JalleVik.CoreSystems.Settings;
using JalleVik.Framework.Core.AudioSystem;
using JalleVik.Module.UISystem.SceneTransition;
using StandIn;
using StandIn.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tests played through the Player: a fresh launch and typed lines.</summary>
    public abstract class PlayerTestBase : TestWorld
    {
        /// <summary>
        /// Shared by every Run call on this test; its buffer is emptied per line rather than
        /// replaced.
        /// </summary>
        protected readonly StringWriter Output = new StringWriter();

        protected PlayerHost Launch()
        {
            EngineLoop.Reset();
            LocatorService.ReleaseInstance<UserSettingDataController>();
            var host = new PlayerHost(this.Output);
            host.Boot();
            return host;
        }

        protected string Run(PlayerHost host, string line)
        {
            // Without this clear the returned text would also hold the output of every earlier
            // line.
            this.Output.GetStringBuilder().Clear();
            host.Execute(line);
            return this.Output.ToString();
        }
    }

    /// <summary>
    /// The launch, the settings and the scene transition, through the Player's own boot scene and
    /// typed input.
    /// </summary>
    public class PlayerTests : PlayerTestBase
    {
        /// <summary>
        /// Matches only a looping source that is playing and whose clip name is the given one; a
        /// one-shot sound with the same clip would not count.
        /// </summary>
        private static bool MusicPlaying(string clip) =>
            Object.FindObjectsOfType<AudioSource>().Any(source => source.isPlaying && source.loop && source.clip != null && source.clip.name == clip);

        [Fact]
        public void Launch_ShowsSplashWithProgress_ThenMainMenuWithItsMusic()
        {
            EngineLoop.Reset();
            var host = new PlayerHost(this.Output);
            // The boot scene is built by hand here instead of through Launch, so the splash can be
            // seen before init completes; one tick starts it.
            host.CreateBootScene();
            EngineLoop.Tick();

            Assert.Contains("== Splash", this.Run(host, "show"));
            RunUntil(() => InitBoostrapper.IsInitCompleted);
            Assert.Equal(1f, InitBoostrapper.GetInitProgress());
            // Advances the loop by 3 seconds after init, long enough in this test for the splash
            // to give way to the main menu.
            EngineLoop.RunFor(3f);

            var screen = this.Run(host, "show");
            Assert.DoesNotContain("== Splash", screen);
            Assert.Contains("== MainMenu", screen);
            Assert.Contains("button StartButton", screen);
            Assert.True(MusicPlaying("main_menu"));
        }

        [Fact]
        public void Settings_SlidersSavedAndApplied_RestoredOnNextLaunch_CloseHides()
        {
            var host = this.Launch();
            // The output of the click and of the following show are joined, so the slider line may
            // appear in either one.
            Assert.Contains("slider MusicSlider = 1.00", this.Run(host, "click SettingButton") + this.Run(host, "show"));

            this.Run(host, "slide MusicSlider 0.3");
            this.Run(host, "slide SoundSlider 0.6");
            var audio = LocatorService.GetMonoInstance<AudioManager>();
            Assert.Equal(0.3f, audio.MusicVolume, 3);
            Assert.Equal(0.6f, audio.SFXVolume, 3);
            this.Run(host, "click CloseButton");
            Assert.DoesNotContain("== Settings", this.Run(host, "show"));

            // A second launch releases the settings controller again, so the 0.3 and 0.6 checked
            // below must come back from what the sliders saved.
            host = this.Launch();
            Assert.Equal(0.3f, LocatorService.GetMonoInstance<AudioManager>().MusicVolume, 3);
            this.Run(host, "click SettingButton");
            var screen = this.Run(host, "show");
            Assert.Contains("slider MusicSlider = 0.30", screen);
            Assert.Contains("slider SoundSlider = 0.60", screen);
        }

        [Fact]
        public void SceneTransition_ClosesThenOpensAndHides()
        {
            this.Launch();
            // The same id 5 is used to show the transition and to fetch its GUI.
            UIManager.Instance.Show(5);
            var transition = UIManager.Instance.GetGUI<UISceneTransition>(5);
            var cat = transition.transform.Find("CatHead");

            var close = transition.PlayCloseAsync();
            // Any status other than Pending ends the wait, so a faulted or canceled task also lets
            // the asserts run.
            RunUntil(() => close.Status != Cysharp.Threading.Tasks.UniTaskStatus.Pending);
            // After closing, the transition stays active with the CatHead at full scale; opening
            // then shrinks it to zero and deactivates the object.
            Assert.True(transition.gameObject.activeInHierarchy);
            Assert.Equal(Vector3.one, cat.localScale);

            var open = transition.PlayOpenAsync();
            RunUntil(() => open.Status != Cysharp.Threading.Tasks.UniTaskStatus.Pending);
            Assert.Equal(Vector3.zero, cat.localScale);
            Assert.False(transition.gameObject.activeInHierarchy);
        }
    }
}
