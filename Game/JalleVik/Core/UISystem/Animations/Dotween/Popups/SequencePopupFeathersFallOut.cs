/*
 * Sends a popup off: it rises and drifts sideways from the rest position cached in Awake while
 * fading out, then shrinks slightly. Nothing is preset, so the move and fade start from the
 * target's current state. The end pose is left in place.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupFeathersFallOut")]
    public class SequencePopupFeathersFallOut : PlayableTweenBase
    {
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private float riseDistance = 120f;
        [SerializeField]
        private float sideDrift = 20f;
        private Vector2 initialPos;
        [ContextMenu("RELOAD POPUP COMPONENTS")]
        private void OnReloadPopupComponents()
        {
            targetCanvasGroup = GetComponent<CanvasGroup>();
            targetRectTransform = GetComponent<RectTransform>();
        }

        protected void Reset()
        {
            OnReloadPopupComponents();
        }

        protected override void Awake()
        {
            base.Awake();
            // Rest position the rise is measured from, not the target's position when Play runs.
            initialPos = targetRectTransform.anchoredPosition;
        }

        public override Tween CreateTween()
        {
            return null;
        }

        public override Sequence CreateSequence()
        {
            // With duration 1, the rise runs from 0 to 0.7 and the joined fade from 0 to 0.65. The
            // appended shrink starts when the longer rise ends and runs from 0.7 to 1.0, so the
            // total is one duration.
            Sequence sequence = DOTween.Sequence();
            
            // Ascend and slightly drift horizontally
            sequence.Append(targetRectTransform.DOAnchorPos(new Vector2(initialPos.x + sideDrift, initialPos.y + riseDistance), duration * 0.7f)
                .SetEase(Ease.InOutSine));
            
            // Fade out during ascent
            sequence.Join(targetCanvasGroup.DOFade(0f, duration * 0.65f)
                .SetEase(Ease.OutQuad));
                
            // Scale down slightly at the end
            sequence.Append(targetRectTransform.DOScale(0.9f, duration * 0.3f)
                .SetEase(Ease.InQuad));

            // The target ends at initialPos + (sideDrift, riseDistance) with alpha 0 and a uniform
            // scale of 0.9; nothing here restores it.
            return sequence;
        }
    }
}
