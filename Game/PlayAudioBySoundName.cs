/*
 * Plays the chosen sound effect through the located AudioManager when Play is called, with
 * optional random volume and pitch. A static table shared by every instance throttles repeats of
 * the same sound, using unscaled time so time scale changes don't affect it. For looping sounds,
 * the playback handle is stopped before each restart and when the component is disabled.
 */
using System.Collections.Generic;
using JalleVik.AudioSystem;
using JalleVik.Framework.Core.AudioSystem;
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("PribeNo/Polishing/Interaction/PlayAudioBySoundName")]
public class PlayAudioBySoundName : MonoBehaviour
{
    /// <summary>
    /// Keyed by sound rather than by component, so two objects using the same sound share one
    /// cooldown.
    /// </summary>
    private static readonly Dictionary<SoundName, float> LastPlayTimesBySound = new Dictionary<SoundName, float>();

    [SerializeField] private SoundName soundName = SoundName.SOUND_EFFECT_CLICK_BUTTON;
    [SerializeField] [Range(0f, 1f)] private float volume = 1f;
    [SerializeField] [Min(0f)] private float minPlayInterval = 0.12f;
    [SerializeField] private bool isLoop = false;

    [Header("RANDOMIZATION")]
    [SerializeField] private bool randomizeVolume = true;
    [SerializeField] [Range(0f, 1f)] private float minVolume = 0.85f;
    [SerializeField] [Range(0f, 1f)] private float maxVolume = 1f;
    [SerializeField] private bool randomizePitch = true;
    [SerializeField] [Range(0.75f, 1.25f)] private float minPitch = 0.96f;
    [SerializeField] [Range(0.75f, 1.25f)] private float maxPitch = 1.04f;

    private AudioPlaybackHandle playbackHandle;

    public void Play()
    {
        var manager = LocatorService.GetMonoInstance<AudioManager>();
        if (manager == null) return;
        // Runs after the manager check, so a missing manager never records a play time.
        if (!CanPlayNow()) return;

        if (isLoop)
        {
            // Stops the previous loop so repeated calls don't stack several loops.
            playbackHandle.Stop();
        }

        var options = isLoop
            ? AudioPlayOptions.Looping(GetVolume())
            : AudioPlayOptions.OneShot(GetVolume());
        options.Pitch = GetPitch();
        playbackHandle = manager.PlaySFXHandle((long)soundName, options);
    }

    private void OnDisable()
    {
        if (isLoop)
        {
            playbackHandle.Stop();
        }
    }

    private float GetVolume()
    {
        if (!randomizeVolume)
        {
            return volume;
        }

        // Ordering the bounds keeps the range valid if they are swapped, e.g. 1 and 0.85 still
        // give 0.85 to 1.
        return Random.Range(Mathf.Min(minVolume, maxVolume), Mathf.Max(minVolume, maxVolume));
    }

    private float GetPitch()
    {
        if (!randomizePitch)
        {
            return 1f;
        }

        return Random.Range(Mathf.Min(minPitch, maxPitch), Mathf.Max(minPitch, maxPitch));
    }

    private bool CanPlayNow()
    {
        if (minPlayInterval <= 0f)
        {
            return true;
        }

        var now = Time.unscaledTime;
        // With an interval of 0.12 and a last play at 5.00, a call at 5.10 is rejected and keeps
        // 5.00; a call at 5.15 passes and stores 5.15.
        if (LastPlayTimesBySound.TryGetValue(soundName, out var lastPlayTime) &&
            now - lastPlayTime < minPlayInterval)
        {
            return false;
        }

        LastPlayTimesBySound[soundName] = now;
        return true;
    }
}
