/*
 * A momentum pip that shows or hides its fill child. When the fill is unassigned, SetActiveState
 * finds it on first use as the first descendant, other than the pip itself, whose name contains
 * "Fill" ignoring case. It then toggles that child's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.GameplayHUD {
    [DisallowMultipleComponent]
    [AddComponentMenu("FarmDesk/UISystem/UIMomentumPoint")]
    public class UIMomentumPoint : MonoBehaviour {
        [SerializeField] private RectTransform fillRect;

        public void SetActiveState(bool isOn) {
            ResolveReferences();

            if (fillRect != null) {
                fillRect.gameObject.SetActive(isOn);
            }
        }

        private void ResolveReferences() {
            if (fillRect != null) {
                return;
            }

            // Includes inactive children, since an unlit pip's fill is itself inactive. If nothing
            // matches, fillRect stays null and the search repeats on every call.
            RectTransform[] rects = GetComponentsInChildren<RectTransform>(true);
            for (int i = 0; i < rects.Length; i++) {
                RectTransform candidate = rects[i];
                if (candidate == transform) {
                    continue;
                }

                if (candidate.name.IndexOf("Fill", System.StringComparison.OrdinalIgnoreCase) >= 0) {
                    fillRect = candidate;
                    return;
                }
            }
        }
    }
}
