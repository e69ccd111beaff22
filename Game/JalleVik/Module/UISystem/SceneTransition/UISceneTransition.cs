/*
 * Full-screen scene transition. It covers the screen by shrinking a circular hole in the
 * background material to zero and popping a cat head in, then uncovers it by hiding the cat while
 * widening the hole, and finally deactivates itself. Callers await PlayCloseAsync and
 * PlayOpenAsync; each first waits for any running sequence, snaps every visual to a known start
 * pose, plays a DOTween sequence and then snaps to the end pose. The hole is driven through a
 * per-instance copy of the material, so the source asset is never animated. The handler class
 * marks the prefab to be loaded at startup.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.SceneTransition
{
	[DisallowMultipleComponent]
	[AddComponentMenu("PribeNo/UISystem/UISceneTransition")]
	public class UISceneTransition : UIBase
	{
		[Header("REFERENCES")]
		[SerializeField] private Image backgroundImage;
		[SerializeField] private Material circleHoleMaterial;
		[SerializeField] private RectTransform catHead;

		[Header("CLOSE ANIMATION")]
		[SerializeField] private float circleCloseStartRadius = 1.5f;
		[SerializeField] private float circleCloseDuration = 0.65f;
		[SerializeField] private Ease circleCloseEase = Ease.InOutSine;
		[SerializeField] [Range(0f, 1f)] private float catPopStartProgress = 0.78f;
		[SerializeField] private float catPopScale = 1f;
		[SerializeField] private float catPopDuration = 0.24f;
		[SerializeField] private Ease catPopEase = Ease.OutBack;

		[Header("OPEN ANIMATION")]
		[SerializeField] private float holdDuration = 0.18f;
		[SerializeField] private float catHideDuration = 0.18f;
		[SerializeField] private Ease catHideEase = Ease.InBack;
		[SerializeField] private float circleOpenEndRadius = 1.5f;
		[SerializeField] private float circleOpenDuration = 0.45f;
		[SerializeField] private Ease circleOpenEase = Ease.OutCubic;

		[Header("SETTINGS")]
		[SerializeField] private Vector2 holeCenter = new Vector2(0.5f, 0.5f);
		[SerializeField] private float holeSoftness = 0.02f;
		[SerializeField] private bool ignoreTimeScale = true;

		/// <summary>
		/// Set by PlaySequenceAsync and cleared when its sequence completes or is killed;
		/// WaitForCurrentTransition polls it so close and open calls run one after another.
		/// </summary>
		private bool isTransitionPlaying;
		private Sequence transitionSequence;
		private Material runtimeCircleHoleMaterial;

		/// <summary>
		/// Killing the sequence fires its OnKill callback, which resolves the awaiting
		/// PlaySequenceAsync, so callers are not left waiting while the object is inactive.
		/// </summary>
		private void OnDisable()
		{
			if (!isTransitionPlaying) return;

			transitionSequence?.Kill();
			transitionSequence = null;
			isTransitionPlaying = false;
		}

		public override void Show(params object[] parameter)
		{
			ForceShowForTransition();
			// When no transition is running, Show leaves the screen in the close-start pose: hole
			// at circleCloseStartRadius and cat at scale 0.
			if (!isTransitionPlaying) ResetToCloseStartState();
		}

		public void ForceShowForTransition()
		{
			ResolveReferences();
			EndAllAnimations();
			gameObject.SetActive(true);
			transform.localScale = Vector3.one;
			// Moving to last sibling makes the overlay draw above its siblings under the same
			// parent.
			transform.SetAsLastSibling();
		}

		public async UniTask PlayCloseAsync()
		{
			await WaitForCurrentTransition();
			// The reset sets the starting radius because the close tween reads its from-value
			// through GetHoleRadius.
			ResetToCloseStartState();

			Sequence sequence = DOTween.Sequence();
			sequence.SetUpdate(ignoreTimeScale);
			sequence.Append(CreateCircleCloseTween());
			// The cat pop is inserted at a fraction of the close time rather than appended; with
			// 0.65 s and 0.78 it starts at 0.507 s, so the sequence lasts max(0.65, 0.507 + 0.24)
			// = 0.747 s.
			sequence.Insert(ResolveCatPopStartTime(), CreateCatPopTween());

			await PlaySequenceAsync(sequence);
			ResetToCloseEndState();
		}

		public async UniTask PlayOpenAsync()
		{
			await WaitForCurrentTransition();
			ResetToOpenStartState();

			Sequence sequence = DOTween.Sequence();
			sequence.SetUpdate(ignoreTimeScale);
			sequence.Append(CreateCatHideTween());
			// Join runs the hole opening in parallel with the cat hide; the hold is appended after
			// both finish, so the default total is 0.45 + 0.18 = 0.63 s.
			sequence.Join(CreateCircleOpenTween());
			if (holdDuration > 0f) sequence.AppendInterval(holdDuration);

			await PlaySequenceAsync(sequence);
			ResetToOpenEndState();
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Replaces and kills any previous current sequence, then awaits a completion source
		/// resolved by either OnComplete or OnKill; TrySetResult makes the second of the two
		/// callbacks harmless.
		/// </summary>
		private async UniTask PlaySequenceAsync(Sequence sequence, bool hideOnComplete = false)
		{
			isTransitionPlaying = true;
			transitionSequence?.Kill();
			transitionSequence = sequence;

			UniTaskCompletionSource completion = new UniTaskCompletionSource();
			sequence.OnComplete(() => completion.TrySetResult());
			sequence.OnKill(() => completion.TrySetResult());
			await completion.Task;

			// Clears the reference only if no newer sequence has replaced this one in the
			// meantime.
			if (transitionSequence == sequence) transitionSequence = null;
			isTransitionPlaying = false;

			if (hideOnComplete) gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns without yielding when idle; otherwise it yields one frame at a time until the
		/// flag clears.
		/// </summary>
		private async UniTask WaitForCurrentTransition()
		{
			while (isTransitionPlaying) await UniTask.Yield();
		}

		/// <summary>
		/// The four reset methods share one pattern: kill tweens, force visibility, ensure the
		/// runtime material, then set the hole radius and cat scale. Close-end and open-start
		/// produce the same pose: radius 0 and cat at catPopScale.
		/// </summary>
		private void ResetToCloseStartState()
		{
			KillTransitionTweens();
			ForceTransitionVisible();
			SetupCircleHoleMaterial();
			SetHoleRadius(circleCloseStartRadius);
			SetScale(catHead, 0f);
		}

		private void ResetToCloseEndState()
		{
			KillTransitionTweens();
			ForceTransitionVisible();
			SetupCircleHoleMaterial();
			SetHoleRadius(0f);
			SetScale(catHead, catPopScale);
		}

		private void ResetToOpenStartState()
		{
			KillTransitionTweens();
			ForceTransitionVisible();
			SetupCircleHoleMaterial();
			SetHoleRadius(0f);
			SetScale(catHead, catPopScale);
		}

		private void ResetToOpenEndState()
		{
			KillTransitionTweens();
			ForceTransitionVisible();
			SetupCircleHoleMaterial();
			SetHoleRadius(circleOpenEndRadius);
			SetScale(catHead, 0f);
		}

		private void ForceTransitionVisible()
		{
			ResolveReferences();

			gameObject.SetActive(true);
			transform.localScale = Vector3.one;
			transform.SetAsLastSibling();
			SetVisible(backgroundImage, true);
			SetVisible(catHead != null ? catHead.GetComponent<Graphic>() : null, true);
		}

		private void KillTransitionTweens()
		{
			transitionSequence?.Kill();
			transitionSequence = null;

			// DOKill stops the cat's scale tweens, and the radius tweens are found through
			// SetTarget(runtimeCircleHoleMaterial) in the Create methods.
			if (catHead != null) catHead.DOKill();
			if (runtimeCircleHoleMaterial != null) DOTween.Kill(runtimeCircleHoleMaterial);
		}

		private Tween CreateCircleCloseTween()
		{
			// Without a runtime material the radius cannot animate, so a delay of the same length
			// keeps the sequence timing unchanged; the cat tweens use the same fallback.
			if (runtimeCircleHoleMaterial == null) return CreateDelayTween(circleCloseDuration);

			return DOTween.To(GetHoleRadius, SetHoleRadius, 0f, Mathf.Max(0f, circleCloseDuration))
				.SetEase(circleCloseEase)
				.SetTarget(runtimeCircleHoleMaterial);
		}

		private float ResolveCatPopStartTime()
		{
			return Mathf.Max(0f, circleCloseDuration) * Mathf.Clamp01(catPopStartProgress);
		}

		private Tween CreateCatPopTween()
		{
			if (catHead == null) return CreateDelayTween(catPopDuration);

			return catHead.DOScale(Vector3.one * Mathf.Max(0f, catPopScale), Mathf.Max(0f, catPopDuration)).SetEase(catPopEase);
		}

		private Tween CreateCatHideTween()
		{
			if (catHead == null) return CreateDelayTween(catHideDuration);

			return catHead.DOScale(Vector3.zero, Mathf.Max(0f, catHideDuration)).SetEase(catHideEase);
		}

		private Tween CreateCircleOpenTween()
		{
			if (runtimeCircleHoleMaterial == null) return CreateDelayTween(circleOpenDuration);

			return DOTween.To(GetHoleRadius, SetHoleRadius, Mathf.Max(0f, circleOpenEndRadius), Mathf.Max(0f, circleOpenDuration))
				.SetEase(circleOpenEase)
				.SetTarget(runtimeCircleHoleMaterial);
		}

		/// <summary>
		/// The inner true makes the delay ignore time scale, and SetUpdate then overrides that with
		/// the component's setting.
		/// </summary>
		private Tween CreateDelayTween(float duration)
		{
			return DOVirtual.DelayedCall(Mathf.Max(0f, duration), () => { }, true).SetUpdate(ignoreTimeScale);
		}

		/// <summary>
		/// Inspector references win; otherwise the first child whose name contains the keyword,
		/// ignoring case, is used.
		/// </summary>
		private void ResolveReferences()
		{
			if (backgroundImage == null) backgroundImage = FindImageByName("Background");
			if (catHead == null) catHead = FindRectTransformByName("Cat");
		}

		/// <summary>
		/// The material copy is made once and reused. Its source is circleHoleMaterial if set,
		/// otherwise the image's current material. Center, softness and aspect are rewritten on
		/// every reset, so inspector or layout changes take effect on the next transition.
		/// </summary>
		private void SetupCircleHoleMaterial()
		{
			if (backgroundImage == null) return;

			Material sourceMaterial = circleHoleMaterial != null ? circleHoleMaterial : backgroundImage.material;
			if (runtimeCircleHoleMaterial == null && sourceMaterial != null)
			{
				runtimeCircleHoleMaterial = Instantiate(sourceMaterial);
			}

			if (runtimeCircleHoleMaterial == null) return;

			backgroundImage.material = runtimeCircleHoleMaterial;
			runtimeCircleHoleMaterial.SetVector(HoleCenterPropertyId, new Vector4(holeCenter.x, holeCenter.y, 0f, 0f));
			// Softness is floored at 0.0001, so a 0 or negative inspector value still reaches the
			// shader as a positive number.
			runtimeCircleHoleMaterial.SetFloat(SoftnessPropertyId, Mathf.Max(0.0001f, holeSoftness));
			runtimeCircleHoleMaterial.SetFloat(AspectPropertyId, ResolveScreenAspect());
		}

		/// <summary>
		/// Prefers the background rect's aspect, then the screen's, then 1; a 1920x1080 rect gives
		/// about 1.778.
		/// </summary>
		private float ResolveScreenAspect()
		{
			Rect rect = backgroundImage != null ? backgroundImage.rectTransform.rect : default;
			if (rect.height > 0f) return rect.width / rect.height;
			if (Screen.height <= 0) return 1f;
			return (float) Screen.width / Screen.height;
		}

		private float GetHoleRadius()
		{
			if (runtimeCircleHoleMaterial == null) return 0f;
			return runtimeCircleHoleMaterial.GetFloat(HoleRadiusPropertyId);
		}

		private void SetHoleRadius(float radius)
		{
			// Negative radii are written as 0.
			if (runtimeCircleHoleMaterial != null) runtimeCircleHoleMaterial.SetFloat(HoleRadiusPropertyId, Mathf.Max(0f, radius));
		}

		private Image FindImageByName(string keyword)
		{
			Image[] images = GetComponentsInChildren<Image>(true);
			foreach (Image image in images)
			{
				if (image.name.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase) >= 0) return image;
			}

			return null;
		}

		private RectTransform FindRectTransformByName(string keyword)
		{
			RectTransform[] transforms = GetComponentsInChildren<RectTransform>(true);
			foreach (RectTransform rectTransform in transforms)
			{
				// Skips the root itself, so a root whose name contains the keyword is not returned
				// as the cat.
				if (rectTransform == transform) continue;
				if (rectTransform.name.IndexOf(keyword, System.StringComparison.OrdinalIgnoreCase) >= 0) return rectTransform;
			}

			return null;
		}

		private static void SetVisible(Graphic graphic, bool visible)
		{
			if (graphic != null) graphic.enabled = visible;
		}

		private static void SetScale(RectTransform rectTransform, float scale)
		{
			if (rectTransform != null) rectTransform.localScale = Vector3.one * Mathf.Max(0f, scale);
		}

		/// <summary>
		/// Only the runtime copy is destroyed; the serialized source material is left alone.
		/// </summary>
		private void OnDestroy()
		{
			if (runtimeCircleHoleMaterial != null) Destroy(runtimeCircleHoleMaterial);
		}

		/// <summary>
		/// Shader property IDs are resolved once and shared by all instances.
		/// </summary>
		private static readonly int HoleCenterPropertyId = Shader.PropertyToID("_HoleCenter");
		private static readonly int HoleRadiusPropertyId = Shader.PropertyToID("_HoleRadius");
		private static readonly int SoftnessPropertyId = Shader.PropertyToID("_Softness");
		private static readonly int AspectPropertyId = Shader.PropertyToID("_Aspect");
	}

	[UILoadOnStartup(true)]
	[UIMappingIdentifier(5)]
	[UILoadResourcePath("UI.SceneTransition/UI.SceneTransition")]
	[UILoadMethod(UILoadMethod.RESOURCES)]
	[DisallowMultipleComponent]
	[AddComponentMenu("PribeNo/UISystem/UISceneTransitionHandler")]
	// UI runtime do nguoi dung tu dat vi tri trong prefab; config chi load path/identifier.
	public class UISceneTransitionHandler : UIBaseHandler
	{
	}
}
