/*
 * Pulses a SpriteRenderer and/or UI Graphic between its starting color and targetColor. The pulse
 * follows a ping-pong timer shaped by an animation curve. Awake captures the starting color once,
 * Update rewrites the color every frame, and OnDisable restores the captured color and rewinds the
 * timer so the next enable starts from it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.ValviVik.Polishing
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Polishing/Background/AmbientColorPulse2D")]
    public class AmbientColorPulse2D : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private Graphic graphic;
        [SerializeField] private Color targetColor = Color.white;
        /// <summary>
        /// Min only clamps the Inspector value. It keeps elapsed / duration from dividing by zero
        /// when the value is set there.
        /// </summary>
        [SerializeField, Min(0.01f)] private float duration = 2.0f;
        [SerializeField] private AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        private Color originalColor;
        private float elapsed;

        /// <summary>
        /// Reset runs when the component is added or reset in the editor and fills whichever of the
        /// two references exist on this GameObject.
        /// </summary>
        private void Reset()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            graphic = GetComponent<Graphic>();
        }

        private void Awake()
        {
            // Captured once: any later outside change to the color is overwritten by Update and
            // lost when OnDisable restores this value.
            originalColor = GetCurrentColor();
        }

        private void OnDisable()
        {
            SetColor(originalColor);
            elapsed = 0f;
        }

        private void Update()
        {
            elapsed += Time.deltaTime;
            // PingPong turns elapsed time into a 0-to-1-to-0 triangle with a period of twice
            // duration. With duration 2, elapsed 1 gives 0.5, elapsed 2 gives 1, elapsed 3 gives
            // 0.5 and elapsed 4 gives 0. Time.deltaTime is scaled, so the pulse freezes when
            // timeScale is 0.
            float t = Mathf.PingPong(elapsed / duration, 1f);
            float curveValue = curve.Evaluate(t);
            // Color.Lerp clamps its factor to 0..1, so curve keys outside that range cannot push
            // the color past either end.
            SetColor(Color.Lerp(originalColor, targetColor, curveValue));
        }

        private Color GetCurrentColor()
        {
            // SpriteRenderer wins when both are assigned, and white is the fallback when neither
            // is. With neither, SetColor changes nothing.
            if (spriteRenderer != null) return spriteRenderer.color;
            if (graphic != null) return graphic.color;
            return Color.white;
        }

        private void SetColor(Color color)
        {
            if (spriteRenderer != null) spriteRenderer.color = color;
            if (graphic != null) graphic.color = color;
        }
    }
}
