/*
 * Shows one harvested fruit with an animated icon. SetFruit compares the new fruit with the one it
 * last showed and either pops the icon in, shrinks and fades it out, or snaps it to rest. Running
 * tweens on the icon are killed before each change, so a new call always replaces the animation in
 * progress.
 */
using DG.Tweening;
using FarmDesk.Gameplay.Feature.Card;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.GameplayHUD
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIHarvestFruitSlot")]
    public class UIHarvestFruitSlot : MonoBehaviour
    {
        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private float popDuration = 0.22f;

        [SerializeField]
        private float settleDuration = 0.12f;

        [SerializeField]
        private float clearDuration = 0.16f;

        [SerializeField]
        private float popScale = 1.28f;

        [SerializeField]
        private Ease popEase = Ease.OutBack;

        [SerializeField]
        private Ease clearEase = Ease.InQuad;

        /// <summary>
        /// Last fruit passed to SetFruit; each transition is decided against it.
        /// </summary>
        private FruitType currentFruit;
        /// <summary>
        /// False until the first SetFruit, so the first call never counts as a clear.
        /// </summary>
        private bool hasInitialized;

        public void SetFruit(FruitType fruitType, Sprite icon)
        {
            ResolveReferences();
            if (iconImage == null)
            {
                return;
            }

            var hadFruit = currentFruit != FruitType.None;
            var hasFruit = fruitType != FruitType.None;
            // Empty to fruit A, or fruit A to fruit B, pops; fruit A to fruit A snaps to rest with
            // no animation; fruit A to None shrinks out.
            var isNewFill = hasFruit && (!hadFruit || currentFruit != fruitType);
            var isClear = hasInitialized && !hasFruit && hadFruit;

            currentFruit = fruitType;
            hasInitialized = true;
            // A clear keeps the fruit's sprite, so the shrink shows the fruit and not a blank.
            if (!isClear)
            {
                iconImage.sprite = icon;
            }

            // A clearing icon stays shown until its animation ends.
            iconImage.enabled = hasFruit || isClear;
            iconImage.gameObject.SetActive(hasFruit || isClear);

            // Killed without completing, so a pending clear's OnComplete cannot hide an icon that
            // was just refilled; both sequences target the transform.
            DOTween.Kill(iconImage.transform, false);
            DOTween.Kill(iconImage, false);

            if (isNewFill)
            {
                PlayFillAnimation();
                return;
            }

            if (isClear)
            {
                PlayClearAnimation();
                return;
            }

            // Same fruit again, or empty to empty: rest state with no animation.
            iconImage.color = Color.white;
            iconImage.transform.localScale = Vector3.one;
            iconImage.enabled = hasFruit;
            iconImage.gameObject.SetActive(hasFruit);
        }

        public void Clear()
        {
            // A null sprite is harmless here, since a clear keeps the previous sprite.
            SetFruit(FruitType.None, null);
        }

        private void ResolveReferences()
        {
            if (iconImage == null)
            {
                // Searches this object and its children, inactive ones included.
                iconImage = GetComponentInChildren<Image>(true);
            }
        }

        private void PlayFillAnimation()
        {
            // White restores the alpha that a killed clear may have left part-faded.
            iconImage.color = Color.white;
            iconImage.transform.localScale = Vector3.zero;

            var sequence = DOTween.Sequence()
                .SetTarget(iconImage.transform);
            // With defaults the icon grows from 0 to 1.28 in 0.22 s, then settles to 1 in 0.12 s;
            // a popScale below 1 is raised to 1.
            sequence.Append(iconImage.transform.DOScale(Vector3.one * Mathf.Max(1f, popScale), Mathf.Max(0.01f, popDuration))
                .SetEase(popEase));
            sequence.Append(iconImage.transform.DOScale(Vector3.one, Mathf.Max(0.01f, settleDuration))
                .SetEase(Ease.OutQuad));
        }

        private void PlayClearAnimation()
        {
            iconImage.color = Color.white;
            iconImage.transform.localScale = Vector3.one;

            var sequence = DOTween.Sequence()
                .SetTarget(iconImage.transform);
            sequence.Append(iconImage.transform.DOScale(Vector3.zero, Mathf.Max(0.01f, clearDuration))
                .SetEase(clearEase));
            sequence.Join(iconImage.DOFade(0f, Mathf.Max(0.01f, clearDuration))
                .SetEase(clearEase));
            sequence.OnComplete(() =>
            {
                // Full colour and scale are restored so the next fill or snap starts from rest,
                // then the icon is hidden.
                iconImage.color = Color.white;
                iconImage.transform.localScale = Vector3.one;
                iconImage.enabled = false;
                iconImage.gameObject.SetActive(false);
            });
        }
    }
}
