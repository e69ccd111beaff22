using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using JalleVik.AudioSystem;
using JalleVik.Core.UISystem;
using JalleVik.CoreSystems.NetworkingConnect;
using JalleVik.CoreSystems.SceneSystem;
using JalleVik.Framework.Core.AudioSystem;
using JalleVik.ValviVik.CameraSystem;
using JalleVik.ValviVik.InputSystem;
using JalleVik.ValviVik.VFXSystem;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Toolkit jobs T3..T7 and T9: the 003/004 components on the stand-in loop. Assets come from
    /// tests/Game.Tests/Resources/ToolkitTests (and SODatas/SceneGroups, the path the scene system reads).
    /// </summary>
    public class ToolkitTests : TestWorld
    {
        public ToolkitTests()
        {
            // Resets the shared loop so objects and timers from an earlier test don't tick here;
            // the base file's assembly attribute runs tests one at a time, so nothing races this
            // reset.
            EngineLoop.Reset();
        }

        // T3
        [Fact]
        public void SceneGroup_LoadsWithRisingProgress_MakesItsActiveScene_AndUnloads()
        {
            var manager = new GameObject("Scenes").AddComponent<SceneGroupManager>();
            // The group is looked up by the same name that the unload call takes later.
            var group = manager.GetSceneGroupData("TOOLKIT").SceneGroup.Value;
            var progress = new List<float>();
            // Subscribing before the load records every progress report, so the list can be
            // checked for being non-empty, within 0 to 1 and never falling.
            manager.GetLoadingProgress().Progressed += progress.Add;

            Await(manager.LoadSceneGroupAsync(group, manager.GetLoadingProgress()));

            Assert.True(SceneManager.GetSceneByName("ToolkitUI").isLoaded);
            Assert.Equal("ToolkitLevel", SceneManager.GetActiveScene().name);
            Assert.NotEmpty(progress);
            Assert.All(progress, p => Assert.InRange(p, 0f, 1f));
            // The sequence must equal its sorted copy, so repeated equal values pass but any drop,
            // such as 0.5 followed by 0.4, fails.
            Assert.Equal(progress.OrderBy(p => p), progress);

            Await(manager.UnloadSceneGroupAsync("TOOLKIT"));

            Assert.False(SceneManager.GetSceneByName("ToolkitLevel").isLoaded);
            Assert.False(SceneManager.GetSceneByName("ToolkitUI").isLoaded);
            // Unloading the group makes InitGameScene the active scene again.
            Assert.Equal("InitGameScene", SceneManager.GetActiveScene().name);

            // The synchronous load skips a scene already open and makes the active scene active
            // once its scenes have loaded.
            SceneManager.LoadScene("ToolkitUI", LoadSceneMode.Additive);
            // One tick lets the additive load finish, so the group load finds ToolkitUI already
            // open.
            EngineLoop.Tick();
            manager.LoadSceneGroup(group);
            EngineLoop.Tick();
            EngineLoop.Tick();
            // Three scenes are InitGameScene, ToolkitUI once and ToolkitLevel, which shows the
            // open scene was not loaded a second time.
            Assert.Equal(3, SceneManager.sceneCount);
            Assert.Equal("ToolkitLevel", SceneManager.GetActiveScene().name);

            // A group saved as JSON loads back into a new asset.
            var copy = ScriptableObject.CreateInstance<SceneGroupSO>();
            // The stored group goes out through GetJson and back in through LoadFromJson into a
            // new asset; the name and the scene count must survive.
            copy.LoadFromJson(Resources.Load<SceneGroupSO>("SODatas/SceneGroups/SO_ToolkitGroup").GetJson());
            Assert.Equal("TOOLKIT", copy.SceneGroup.GroupName);
            Assert.Equal(2, copy.SceneGroup.Scenes.Count);
        }

        // T4
        [Fact]
        public void Audio_PlaysMusicAndSfxBySoundName_FadesMusic_AndSavesVolumeAndSwitches()
        {
            var (audio, music) = NewAudio();

            audio.PlayBackgroundMusic(SoundName.BACKGROUND_MUSIC_MAIN_MENU);
            audio.PlaySFX((long)SoundName.SOUND_EFFECT_CLICK_BUTTON);
            Assert.True(music.isPlaying && music.loop);
            Assert.Equal("menu", music.clip.name);
            // Exactly one playing effect source shows the click went to a pooled source and not to
            // the music source.
            Assert.Equal("click", Assert.Single(PlayingSfx(audio)).clip.name);
            EngineLoop.RunFor(1.1f);
            Assert.Empty(PlayingSfx(audio));

            // The fade lasts 0.5 s. At 0.25 s the old clip is still set, at a volume between the
            // ends, so the old track is lowered before the switch. By 1.25 s the new clip plays at
            // full volume.
            audio.PlayBackgroundMusicFade(SoundName.BACKGROUND_MUSIC_MAIN_BACKGROUND, 0.5f);
            EngineLoop.RunFor(0.25f);
            Assert.Equal("menu", music.clip.name);
            Assert.InRange(music.volume, 0.01f, 0.99f);
            EngineLoop.RunFor(1f);
            Assert.Equal("gameplay", music.clip.name);
            Assert.Equal(1f, music.volume);

            audio.OnChangeMusicVolume(0.4f);
            audio.SetOnSound(false);
            // Sound is switched off before the click plays, so the click starts muted while the
            // music keeps its volume of 0.4.
            audio.PlaySFX((long)SoundName.SOUND_EFFECT_CLICK_BUTTON);
            Assert.Equal(0.4f, music.volume);
            Assert.True(Assert.Single(PlayingSfx(audio)).mute);

            // A fresh settings instance reads back what the setters saved, as the next launch
            // would; music stays on because only the effects switch was turned off.
            var nextLaunch = ScriptableObject.CreateInstance<AudioSettingsRuntimeData>();
            Assert.Equal(0.4f, nextLaunch.VolumeMusic);
            Assert.False(nextLaunch.IsSFXOn);
            Assert.True(nextLaunch.IsMusicOn);

            // A loop started while effects are off is heard once they are on again.
            var loop = audio.PlaySFXHandle((long)SoundName.SOUND_EFFECT_CLICK_BUTTON, AudioPlayOptions.Looping());
            // The loop started muted, so turning effects back on has to unmute sources that are
            // already playing, not only new ones.
            audio.SetOnSound(true);
            Assert.All(PlayingSfx(audio), source => Assert.False(source.mute));
            loop.Stop();
        }

        [Fact]
        public void Audio_OneShotReturnsAfterLengthOverPitch_LoopStaysUntilStopped_UnknownSoundIsInvalid()
        {
            var (audio, _) = NewAudio();
            // A one shot is held for clip length divided by pitch, so pitch 0.5 doubles the time.
            // The click ends within 1.1 s at normal pitch, and here it must still play at 1.5 s
            // and stop before 2.1 s.
            var slow = AudioPlayOptions.OneShot();
            slow.Pitch = 0.5f;

            var oneShot = audio.PlaySFXHandle((long)SoundName.SOUND_EFFECT_CLICK_BUTTON, slow);
            var loop = audio.PlaySFXHandle((long)SoundName.SOUND_EFFECT_CLICK_BUTTON, AudioPlayOptions.Looping());
            EngineLoop.RunFor(1.5f);
            Assert.True(oneShot.IsPlaying && loop.IsPlaying);
            EngineLoop.RunFor(0.6f);
            Assert.False(oneShot.IsPlaying);
            // A looping handle has no end time; it plays until Stop is called.
            Assert.True(loop.IsPlaying);

            loop.Stop();
            Assert.Empty(PlayingSfx(audio));
            // A sound with no clip still gives back a handle, not null, whose IsValid is false.
            Assert.False(audio.PlaySFXHandle(SoundName.SOUND_EFFECT_SHOP).IsValid);
        }

        // T5
        [Fact]
        public void Camera_FollowsSmoothly_KeepsToBounds_ShakesBackToRest_AndZoomsWithinLimits()
        {
            var camera = NewCamera();
            var manager = new GameObject("Camera").AddComponent<CameraManager>();
            var target = new GameObject("Player").transform;
            target.position = new Vector3(4f, 3f, 0f);

            manager.Follow(target);
            // After one tick the camera has covered only part of the way to x 4, so following is
            // smoothed, not snapped.
            EngineLoop.Tick();
            Assert.InRange(camera.transform.position.x, 0.01f, 3.99f);
            EngineLoop.RunFor(2f);
            // After two seconds the camera sits on the target's x and y and keeps its own z of
            // -10.
            AssertNear(new Vector3(4f, 3f, -10f), camera.transform.position);

            // Bounds clamp the followed position. The target at 9, -9 pulls the camera to Max x
            // and Min y, which is the corner 2, -1.
            manager.SetBounds(new CameraBounds2D { Enabled = true, Min = new Vector2(-1f, -1f), Max = new Vector2(2f, 2f) });
            target.position = new Vector3(9f, -9f, 0f);
            EngineLoop.RunFor(2f);
            AssertNear(new Vector3(2f, -1f, -10f), camera.transform.position);

            manager.Shake(CameraShakeSettings.Medium(0.5f, 0.3f));
            EngineLoop.Tick();
            // One tick into the shake the camera is off its clamped rest point; 0.4 s later it is
            // back within 0.01.
            Assert.True(Vector3.Distance(new Vector3(2f, -1f, -10f), camera.transform.position) > 1e-3f);
            EngineLoop.RunFor(0.4f);
            AssertNear(new Vector3(2f, -1f, -10f), camera.transform.position);

            // With no target the shake still moves the camera, and it comes back to rest.
            manager.StopFollow();
            manager.Shake(CameraShakeSettings.Medium(0.5f, 0.3f));
            EngineLoop.Tick();
            EngineLoop.Tick();
            Assert.True(Vector3.Distance(new Vector3(2f, -1f, -10f), camera.transform.position) > 1e-3f);
            EngineLoop.RunFor(0.4f);
            AssertNear(new Vector3(2f, -1f, -10f), camera.transform.position);

            // A size of 50 is requested over 0.5 s. Halfway the size lies between 5 and 20, and at
            // the end it holds 20, so the target is clamped to a limit of 20.
            manager.SetOrthographicSize(50f, 0.5f);
            EngineLoop.RunFor(0.25f);
            Assert.InRange(camera.orthographicSize, 5.1f, 19.9f);
            EngineLoop.RunFor(0.5f);
            Assert.Equal(20f, camera.orthographicSize);
        }

        // T6
        [Fact]
        public void Input_ReadsBoundActions_ThenFallsBackToKeyboard_WithOneFramePressEdges()
        {
            // The main camera converts the pointer's screen position into a world position.
            NewCamera();
            var input = Object.Instantiate(Resources.Load<GameObject>("ToolkitTests/Input")).GetComponent<InputManager>();
            var move = Resources.Load<InputActionReference>("ToolkitTests/Input/Move").action;
            var submit = Resources.Load<InputActionReference>("ToolkitTests/Input/Submit").action;
            // Setting values on the bound actions stands in for a device; the manager reads these
            // actions before the keyboard.
            move.SetValue(new Vector2(0f, 1f));
            submit.SetValue(true);
            Mouse.current.position.SetValue(new Vector2(1920f, 1080f));

            EngineLoop.Tick();
            var state = input.Current;
            Assert.True(state.Move == Vector2.up);
            Assert.True(state.Submit.WasPressedThisFrame);
            // With size 5 and the camera at the origin, y 5 is the top edge and 80/9, which is 5
            // times 16/9, is the right edge. So the screen point 1920, 1080 maps to the top right
            // corner.
            AssertNear(new Vector3(80f / 9f, 5f, 0f), state.Pointer.WorldPosition);

            // With both actions at rest, the manager falls back to the keyboard.
            move.SetValue(Vector2.zero);
            submit.SetValue(false);
            Keyboard.current.wKey.SetPressed(true);
            Keyboard.current.dKey.SetPressed(true);
            Keyboard.current.escapeKey.SetPressed(true);
            EngineLoop.Tick();
            state = input.Current;
            // W gives 0,1 and D gives 1,0. The sum is normalized so diagonal moves are no faster,
            // leaving 1/√2 ≈ 0.70711 on each axis.
            AssertNear(new Vector2(0.70711f, 0.70711f), state.Move);
            Assert.True(state.Submit.WasReleasedThisFrame);
            // Escape drives both Cancel and Pause.
            Assert.True(state.Cancel.WasPressedThisFrame && state.Pause.WasPressedThisFrame);

            // The key is still held on the next tick, so IsPressed stays true while the press edge
            // lasted only one frame.
            EngineLoop.Tick();
            Assert.True(input.Current.Cancel.IsPressed);
            Assert.False(input.Current.Cancel.WasPressedThisFrame);
        }

        [Fact]
        public void Input_WhenDisabled_ZeroesMovement_AndAHeldKeyPressesAfreshOnceEnabled()
        {
            var input = Object.Instantiate(Resources.Load<GameObject>("ToolkitTests/Input")).GetComponent<InputManager>();
            // Clears the action values, which persist with the assets and may hold what the other
            // input test set.
            Resources.Load<InputActionReference>("ToolkitTests/Input/Move").action.SetValue(Vector2.zero);
            Resources.Load<InputActionReference>("ToolkitTests/Input/Submit").action.SetValue(false);
            Keyboard.current.aKey.SetPressed(true);
            Keyboard.current.enterKey.SetPressed(true);
            EngineLoop.Tick();
            Assert.True(input.Current.Move == Vector2.left);

            // While input is disabled, held keys read as released and movement reads as zero.
            input.SetInputEnabled(false);
            EngineLoop.Tick();
            Assert.True(input.Current.Move == Vector2.zero);
            Assert.False(input.Current.Submit.IsPressed);

            input.SetInputEnabled(true);
            EngineLoop.Tick();
            // Enter was read as released during the disabled tick, so enabling input with it still
            // held gives a fresh press edge.
            Assert.True(input.Current.Submit.WasPressedThisFrame);
        }

        // T7
        [Fact]
        public void Vfx_SpawnsFromPool_ReturnsOnItsOwn_AndASoftStopReturnsOnceParticlesDie()
        {
            var vfx = new GameObject("VFX").AddComponent<VFXManager>();
            var prefab = Resources.Load<GameObject>("ToolkitTests/Sparkle");

            var first = vfx.Spawn(prefab, new Vector3(1f, 2f, 0f));
            // Inactive objects are included so idle pool members count: two instances exist, and
            // only the spawned one plays.
            var pooled = Object.FindObjectsByType<VFXInstance>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            var playing = Assert.Single(pooled, i => i.IsPlaying);
            Assert.Equal(2, pooled.Length);
            Assert.True(playing.GetComponent<ParticleSystem>().isPlaying);
            AssertNear(new Vector3(1f, 2f, 0f), playing.transform.position);
            // The effect is still playing at 1.4 s. By 1.6 s it has returned to the pool and been
            // deactivated, with no call from the test.
            EngineLoop.RunFor(1.4f);
            Assert.True(first.IsPlaying);
            EngineLoop.RunFor(0.2f);
            Assert.False(first.IsPlaying);
            Assert.False(playing.gameObject.activeSelf);

            var options = VFXSpawnOptions.Default;
            options.AutoReturn = false;
            var second = vfx.Spawn(prefab, options);
            EngineLoop.RunFor(0.5f);
            // Stop lets live particles finish: the instance still counts as playing 0.4 s later
            // and has returned by 0.6 s.
            second.Stop();
            EngineLoop.RunFor(0.4f);
            Assert.True(second.IsPlaying);
            EngineLoop.RunFor(0.2f);
            Assert.False(second.IsPlaying);
            // The count is still two, so the second spawn reused a pooled instance.
            Assert.Equal(2, Object.FindObjectsByType<VFXInstance>(FindObjectsInactive.Include, FindObjectsSortMode.None).Length);
        }

        // T9
        [Fact]
        public void NetworkCheck_OfflineAsksForTheMessageAndCallsTheOfflineAction_OnlineCallsTheConnectedOne()
        {
            var network = new GameObject("Network").AddComponent<NetworkingConnectBoostrapper>();
            var calls = new List<string>();
            Action<Action> showMessage = _ => calls.Add("message");
            // The static event stands in for the UI that shows the error message; the Action it
            // receives is ignored here.
            NetworkingConnectBoostrapper.OnRequestShowNetworkErrorMessage += showMessage;
            try
            {
                Application.internetReachability = NetworkReachability.NotReachable;
                Assert.False(network.CheckAndHandleNetworkConnectivity(() => calls.Add("connected"), () => calls.Add("offline")));
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                Assert.True(network.CheckAndHandleNetworkConnectivity(() => calls.Add("connected"), () => calls.Add("offline")));
                // Offline, the message is shown and then the offline action runs; online, only the
                // connected action runs and no message is shown.
                Assert.Equal(new[] { "message", "offline", "connected" }, calls);
                Assert.Same(network, LocatorService.GetMonoInstance<NetworkingConnectBoostrapper>());
            }
            finally
            {
                // The event and the reachability value are static and outlive the test, so both
                // are restored even when an assert fails.
                NetworkingConnectBoostrapper.OnRequestShowNetworkErrorMessage -= showMessage;
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>
        /// Ticks until the task ends. Awaited continuations come back through the thread pool, so
        /// each frame gives them a millisecond; a loop that only spins can outrun them.
        /// </summary>
        private static void Await(UniTask task)
        {
            // The wait is capped at 900 frames. A task still pending after that fails the
            // Succeeded assert, and so does a faulted or canceled task.
            for (var frame = 0; task.Status == UniTaskStatus.Pending && frame < 900; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(1);
            }
            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
        }

        /// <summary>
        /// The boot objects of the audio system: AudioManager and SoundDatabase, bound on Start. The
        /// settings asset outlives a test, as assets do, so it starts from its defaults.
        /// </summary>
        private static (AudioManager audio, AudioSource music) NewAudio()
        {
            Resources.Load<AudioSettingsRuntimeData>("ToolkitTests/AudioSettings").ResetDefaults();
            var root = Object.Instantiate(Resources.Load<GameObject>("ToolkitTests/Audio"));
            // One tick runs Start, which registers the manager with LocatorService for the lookup
            // below.
            EngineLoop.Tick();
            var audio = LocatorService.GetMonoInstance<AudioManager>();
            Assert.Same(root.GetComponent<AudioManager>(), audio);
            return (audio, root.transform.Find("MusicAudioSource").GetComponent<AudioSource>());
        }

        /// <summary>
        /// Effects play on children of the "[ROOT] SFXAudioSources" object; only playing sources
        /// are returned, so idle pooled ones don't count.
        /// </summary>
        private static AudioSource[] PlayingSfx(AudioManager audio) =>
            audio.transform.Find("[ROOT] SFXAudioSources").GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).ToArray();

        /// <summary>An orthographic main camera of size 5 at z -10 looking along +z.</summary>
        private static Camera NewCamera()
        {
            var go = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            go.transform.position = new Vector3(0f, 0f, -10f);
            var camera = go.GetComponent<Camera>();
            camera.orthographic = true;
            return camera;
        }

        private static void AssertNear(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");
    }
}
