using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JalleVik.Core.UISystem.Animations.Dotween.Images;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using JalleVik.Module.UISystem.Common;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The view of the test screens: popup sequences stamp it in and out.</summary>
    public class UiTestScreen : UIBase
    {
        /// <summary>
        /// Counts OnEndHiding calls, so a test can tell a finished hide apart from a first show.
        /// </summary>
        public int EndHidingCount;

        public override void OnEndHiding() => this.EndHidingCount++;
    }

    /// <summary>
    /// The attributes map the id to its prefab path and have UIManager load it from Resources when
    /// first shown, not at startup.
    /// </summary>
    [UILoadOnStartup(false)]
    [UIMappingIdentifier(UiToolkitTests.ScreenA)]
    [UILoadResourcePath("UiTests/ScreenA")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    public class UiTestScreenAHandler : UIBaseHandler
    {
    }

    [UILoadOnStartup(false)]
    [UIMappingIdentifier(UiToolkitTests.ScreenB)]
    [UILoadResourcePath("UiTests/ScreenB")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    public class UiTestScreenBHandler : UIBaseHandler
    {
    }

    [UILoadOnStartup(false)]
    [UIMappingIdentifier(UiToolkitTests.ScreenC)]
    [UILoadResourcePath("UiTests/ScreenC")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    public class UiTestScreenCHandler : UIBaseHandler
    {
    }

    /// <summary>A registered screen whose prefab is missing from Resources.</summary>
    [UILoadOnStartup(false)]
    [UIMappingIdentifier(UiToolkitTests.ScreenMissing)]
    [UILoadResourcePath("UiTests/Missing")]
    [UILoadMethod(UILoadMethod.RESOURCES)]
    public class UiTestScreenMissingHandler : UIBaseHandler
    {
    }

    /// <summary>Jobs T1 and T8: UIManager's screens and the UI animation components, on the player loop.</summary>
    public class UiToolkitTests : TestWorld
    {
        /// <summary>
        /// These ids are attribute arguments on the handlers above, so they must be constants.
        /// </summary>
        public const long ScreenA = 901;
        public const long ScreenB = 902;
        public const long ScreenC = 903;
        public const long ScreenMissing = 904;

        [Fact]
        public void UIManager_ShowsScreenFromPrefab_HidesIt_AndGoesBackThroughTheStack()
        {
            EngineLoop.Reset();
            var manager = UIManager.Instance;

            // The screen loads and animates in over several ticks, so RunUntil waits for the shown
            // state.
            manager.ShowWithBackKey(ScreenA);
            RunUntil(() => manager.IsShowedUI(ScreenA));
            var view = manager.GetHandler<UIBaseHandler>(ScreenA).GetUIInstance();
            Assert.Same(UIManager.GetUILayerRoots()[UILayer.POPUP], view.transform.parent);
            Assert.Equal(51, view.GetComponent<Canvas>().sortingOrder);
            Assert.Equal(1f, view.GetComponent<CanvasGroup>().alpha, 3);
            Assert.Equal(1f, view.transform.localScale.x, 3);
            // A first show ends no hide.
            Assert.Equal(0, view.GetComponent<UiTestScreen>().EndHidingCount);

            // Showing B hides A: A's view scales to 0 and goes inactive, and A stays in the stack
            // below B.
            manager.ShowWithBackKey(ScreenB);
            RunUntil(() => manager.IsHiddenUI(ScreenA) && manager.IsShowedUI(ScreenB));
            Assert.False(view.activeSelf);
            Assert.Equal(0f, view.transform.localScale.x, 3);
            Assert.True(manager.IsStackTopHandler(ScreenB) && manager.IsStackContainsHandler(ScreenA));

            // Back pops B, hides it and shows A again from the same view.
            manager.BackKeyPressed();
            RunUntil(() => manager.IsShowedUI(ScreenA) && manager.IsHiddenUI(ScreenB));
            Assert.True(view.activeSelf);
            Assert.True(manager.IsStackTopHandler(ScreenA));
            Assert.False(manager.IsStackContainsHandler(ScreenB));

            manager.Hide(ScreenA);
            RunUntil(() => manager.IsHiddenUI(ScreenA));
            // Hiding the last screen leaves the stack empty.
            Assert.False(manager.StackHasHandlers());
        }

        [Fact]
        public void AnimationComponents_TweenImage_PlayOnClick_SlideIn_Toggle_AndMoveTheirTargets()
        {
            EngineLoop.Reset();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var widgets = Object.Instantiate(Resources.Load<GameObject>("UiTests/Widgets")).transform;
            var moveable = (RectTransform)widgets.Find("Moveable");
            Assert.Equal(new Vector2(200f, -300f), moveable.anchoredPosition);

            // 0.6 s lets the widgets' start-up tweens reach their end values.
            EngineLoop.RunFor(0.6f);

            Assert.Equal(Color.red, widgets.Find("Icon").GetComponent<Image>().color);
            Assert.Equal(new Vector2(0f, -300f), moveable.anchoredPosition);
            // The orbit spirals into its rest spot before the dip and rebound, so it ends there.
            Assert.Equal(new Vector2(-600f, 300f), ((RectTransform)widgets.Find("Orbit")).anchoredPosition);
            Assert.Equal(new Vector2(0f, 50f), ((RectTransform)widgets.Find("Centred")).anchoredPosition);

            // Playing an endless loop again leaves one tween on its image.
            var loop = widgets.Find("Loop").GetComponent<TweenImageColor>();
            // Playing again must replace the running tween. DOTween.Kill returns the number of
            // tweens it killed, so 1 shows no second tween was stacked on the image.
            loop.Play();
            loop.Play();
            Assert.Equal(1, DOTween.Kill(widgets.Find("Loop").GetComponent<Image>()));
            // Pulse and Background are still animating, so they are checked within ranges, not at
            // exact values.
            Assert.InRange(widgets.Find("Pulse").GetComponent<SpriteRenderer>().color.r, 0.2f, 0.5f);
            Assert.InRange(widgets.Find("Background").localPosition.x, -2f, -0.1f);

            var buttonImage = widgets.Find("Button").GetComponent<Image>();
            // The click lands on the Button widget, whose tween brings its image alpha to 0.2
            // within 0.4 s.
            Click(new Vector2(1260f, 540f));
            EngineLoop.RunFor(0.4f);
            Assert.Equal(0.2f, buttonImage.color.a, 3);

            var hover = widgets.Find("Hover").GetComponent<Image>();
            Assert.Equal(Color.white, hover.color);
            // The handlers are called with null event data, which the hover tween does not read.
            hover.GetComponent<IPointerEnterHandler>().OnPointerEnter(null);
            EngineLoop.RunFor(0.4f);
            Assert.Equal(Color.blue, hover.color);
            hover.GetComponent<IPointerExitHandler>().OnPointerExit(null);
            EngineLoop.RunFor(0.4f);
            Assert.Equal(Color.white, hover.color);

            var toggle = widgets.GetComponentInChildren<UICustomToggle>();
            var values = new List<bool>();
            toggle.OnValueChanged.AddListener(values.Add);
            Assert.Equal("Blueberry", toggle.GetComponent<Image>().sprite.name);
            // One click turns the toggle on, swaps its sprite and raises OnValueChanged once, with
            // true.
            Click(new Vector2(660f, 540f));
            Assert.True(toggle.IsOn);
            Assert.Equal("Lemon", toggle.GetComponent<Image>().sprite.name);
            Assert.Equal(new[] { true }, values);
        }

        [Fact]
        public void UIManager_IgnoresUnloadedHideAndRepeatedShow_HideMidShowCompletesTheShow_HideKeepsStackOrder()
        {
            EngineLoop.Reset();
            var manager = UIManager.Instance;
            // Hiding a screen that was never loaded does nothing and does not load it.
            manager.Hide(ScreenA);
            Assert.False(manager.IsHandlerLoaded(ScreenA));

            manager.ShowWithBackKey(ScreenA);
            // A repeated show while the first one is pending adds only one stack entry.
            manager.ShowWithBackKey(ScreenA);
            Assert.Single(manager.StackHandler);
            EngineLoop.Tick();
            // Hiding one tick into the show finishes the show first, so the view is at full scale
            // and alpha, and the screen leaves the stack at once.
            manager.Hide(ScreenA);
            var view = manager.GetHandler<UIBaseHandler>(ScreenA).GetUIInstance();
            Assert.Equal(1f, view.transform.localScale.x, 3);
            Assert.Equal(1f, view.GetComponent<CanvasGroup>().alpha, 3);
            Assert.Empty(manager.StackHandler);

            // The hide then plays out and ends with the view inactive.
            EngineLoop.RunFor(1f);
            Assert.True(manager.IsHiddenUI(ScreenA));
            Assert.False(view.activeSelf);

            manager.Show(ScreenA);
            manager.Show(ScreenB);
            manager.Show(ScreenC);
            // Hiding B from the middle keeps the order of the others, top first: C, then A.
            manager.Hide(ScreenB);
            Assert.Equal(new[] { ScreenC, ScreenA }, manager.StackHandler.Select(handler => handler.GetMappingIdentifier()));

            // A screen whose prefab is missing is not shown and not stacked.
            manager.Show(ScreenMissing);
            // With its prefab missing, the handler stays unloaded and the stack keeps its two
            // entries.
            Assert.False(manager.IsHandlerLoaded(ScreenMissing));
            Assert.Equal(2, manager.StackHandler.Count);
        }

        /// <summary>Clicks the topmost UI object under a screen point, as the Player does.</summary>
        private static void Click(Vector2 position)
        {
            // RaycastAll sorts hits front to back, so hits[0] is the topmost; GetComponentInParent
            // finds the click handler on that object or on an ancestor.
            var data = new PointerEventData(EventSystem.current) { position = position };
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, hits);
            hits[0].gameObject.GetComponentInParent<IPointerClickHandler>().OnPointerClick(data);
        }
    }
}
