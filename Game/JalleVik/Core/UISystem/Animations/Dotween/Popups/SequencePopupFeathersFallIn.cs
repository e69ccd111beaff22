/*
 * Drops a popup into place: it is faded in, moved down from fallDistance above its rest position,
 * and swayed sideways. All three steps start together inside one sequence. The target is preset to
 * its start pose each time the sequence is built, so every Play starts from the same place.
 */
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Base;
using UnityEngine;

namespace JalleVik.Core.UISystem.Animations.Dotween.Popups
{
    [AddComponentMenu("PribeNo/Core/UISystem/Animations/SequencePopupFeathersFallIn")]
    public class SequencePopupFeathersFallIn : PlayableTweenBase
    {
        [SerializeField]
        private RectTransform targetRectTransform;
        [SerializeField]
        private CanvasGroup targetCanvasGroup;
        [SerializeField]
        private float fallDistance = 180f;
        [SerializeField]
        private float swayAmount = 12f;
        [SerializeField]
        private int swayLoops = 2;
        private Vector2 initialPos;
        [ContextMenu("RELOAD POPUP COMPONENTS")]
        private void OnReloadPopupComponents()
        {
            targetCanvasGroup = GetComponent<CanvasGroup>();
            targetRectTransform = GetComponent<RectTransform>();
        }

        private void Reset()
        {
            OnReloadPopupComponents();
        }

        protected override void Awake()
        {
            base.Awake();
            // Rest position that the fall and the sway are measured from.
            initialPos = targetRectTransform.anchoredPosition;
        }

        public override Tween CreateTween()
        {
            return null;
        }

        public override Sequence CreateSequence()
        {
            // These values are set before the tweens are built, so the fade and moves start from
            // them: with initialPos (0, 0) and fallDistance 180, the target starts at (0, 180)
            // with alpha 0.
            targetCanvasGroup.alpha = 0f;
            targetRectTransform.anchoredPosition = new Vector2(initialPos.x, initialPos.y + fallDistance);

            Sequence sequence = DOTween.Sequence();
            
            // Fade in
            sequence.Append(targetCanvasGroup.DOFade(1f, duration * 0.4f)
                .SetEase(Ease.OutQuad));
            
            // Descent
            sequence.Join(targetRectTransform.DOAnchorPosY(initialPos.y, duration * 0.85f)
                .SetEase(Ease.OutCubic));
            
            // Horizontal sway oscillation
            sequence.Join(targetRectTransform.DOAnchorPosX(initialPos.x + swayAmount, duration * 0.3f)
                .SetLoops(swayLoops, LoopType.Yoyo)
                .SetEase(Ease.OutSine));

            // All steps are joined, so the sequence lasts as long as its longest step. With
            // duration 1 and swayLoops 2, the fade takes 0.4, the descent 0.85 and the sway 0.3
            // out plus 0.3 back, which is 0.6, so the sequence lasts 0.85. An even swayLoops ends
            // x at initialPos.x; an odd one ends it at initialPos.x + swayAmount. With swayLoops 4
            // the sway takes 1.2, which then sets the length.
            return sequence;
        }
    }
}
