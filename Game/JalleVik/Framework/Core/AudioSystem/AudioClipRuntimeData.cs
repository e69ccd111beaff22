/*
 * A shared asset relays audio requests: calls to PlaySFX, DoPlayMusic or DoStopMusic raise
 * matching events for subscribers, and do nothing if none are attached.
 */
using UnityEngine;

namespace JalleVik.Framework.Core.AudioSystem
{
	[CreateAssetMenu(fileName = "AudioClipRuntimeData", menuName = "ValreTix/Base/AudioClipRuntimeData", order = 1)]
	public class AudioClipRuntimeData : ScriptableObject
	{
		public event System.Action<AudioClip> OnPlaySFX;

		public delegate void PlayMusic(AudioClip clip, bool isLoop);

		public event PlayMusic OnPlayMusic;
		public event System.Action OnStopMusic;
		public void PlaySFX(AudioClip audioClip)
		{
			OnPlaySFX?.Invoke(audioClip);
		}
		/// <summary>
		/// Music loops unless the caller passes false for isLoop.
		/// </summary>
		public void DoPlayMusic(AudioClip audioClip, bool isLoop = true)
		{
			OnPlayMusic?.Invoke(audioClip, isLoop);
		}
		public void DoStopMusic()
		{
			OnStopMusic?.Invoke();
		}
	}
}
