/*
 * Moves the object's local position at a constant per-second speed and snaps each axis back to its
 * starting value once it has travelled the loop distance on that axis, giving a repeating
 * background drift. Playback starts on enable when that option is set, and disabling stops it and
 * restores the start position.
 */
using UnityEngine;

namespace JalleVik.ValviVik.Polishing
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Polishing/Background/BackgroundLoop2D")]
    public class BackgroundLoop2D : MonoBehaviour
    {
        #region Properties

        [SerializeField]
        private Vector2 speed = new Vector2(-0.4f, 0f);

        [SerializeField]
        private Vector2 loopSize = new Vector2(20f, 0f);

        [SerializeField]
        private bool playOnEnable = true;

        /// <summary>
        /// Captured once in Awake, so later enables loop and reset around this same origin.
        /// </summary>
        private Vector3 startPosition;
        private bool isPlaying;

        #endregion

        #region Lifecycle

        private void Awake()
        {
            startPosition = transform.localPosition;
        }

        private void OnEnable()
        {
            if (playOnEnable)
                Play();
        }

        private void OnDisable()
        {
            Stop(true);
        }

        private void Update()
        {
            if (!isPlaying)
                return;

            Vector3 pos = transform.localPosition;
            pos += (Vector3)(speed * Time.deltaTime);

            // A zero or negative loop size leaves that axis unbounded; with speed -0.4 and loop
            // 20, x snaps back after about 50 seconds.
            if (loopSize.x > 0f && Mathf.Abs(pos.x - startPosition.x) >= loopSize.x)
                pos.x = startPosition.x;

            if (loopSize.y > 0f && Mathf.Abs(pos.y - startPosition.y) >= loopSize.y)
                pos.y = startPosition.y;

            transform.localPosition = pos;
        }

        #endregion

        #region Public

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop(bool reset = false)
        {
            isPlaying = false;

            if (reset)
                transform.localPosition = startPosition;
        }

        #endregion
    }
}
