/*
 * Shows one fruit icon in the combo banner: the image is enabled only when a sprite is given, its
 * object is hidden for None, and the sprite keeps its aspect ratio.
 */
using FarmDesk.Gameplay.Feature.Card;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.GameplayHUD
{
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIComboBannerFruitSlot")]
    public class UIComboBannerFruitSlot : MonoBehaviour
    {
        [SerializeField]
        private Image iconImage;

        public void Setup(FruitType fruitType, Sprite icon)
        {
            if (iconImage == null)
            {
                return;
            }

            iconImage.sprite = icon;
            iconImage.enabled = icon != null;
            iconImage.gameObject.SetActive(fruitType != FruitType.None);
            iconImage.preserveAspect = true;
        }
    }
}
