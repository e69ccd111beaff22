/*
 * Drives the life of one screen built from a prefab: it instantiates the prefab under a shared
 * root object, applies canvas settings, links the prefab's UIBase, and moves it through a status
 * machine of INVALID, READY, SHOWING, SHOWED, HIDING and HIDDEN. Show and Hide check the status,
 * fire the begin and end events, and hand the view its data and animations through RunUIAnimation.
 * Each accepted transition increments transitionVersion, and the completion callbacks from the
 * view's tweens compare the value they captured, so a transition interrupted by the opposite one
 * never finishes. A mapping identifier can also be read from a UIMappingIdentifierAttribute on the
 * handler's type.
 */
using System;
using System.Reflection;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using UnityEngine;

namespace JalleVik.Core.UISystem.UICoreSystem
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Core/UISystem/UIBaseHandler")]
    public abstract class UIBaseHandler : MonoBehaviour
    {
        public event Action OnBeginShowing;
        public event Action OnEndShowing;
        public event Action OnBeginHiding;
        public event Action OnEndHiding;

        /// <summary>
        /// Name of the object that all instances are parented under; CreateUIInstance looks it up
        /// or creates it.
        /// </summary>
        readonly string ROOT_NAME_DEFAULT = "UIRoot";

        [SerializeField] protected GameObject UIPrefab;
        [SerializeField] protected UILayer UILayer = UILayer.POPUP;
        [SerializeField] protected UIHideAction UIHideAction;
        [Range(1, 100)][SerializeField] protected int cameraOrderInLayer = 1;
        [SerializeField] protected float cameraPlaneDistance = 1;
        [SerializeField] protected bool alwaysShow;
        [SerializeField] protected RenderMode cameraRenderMode;
        protected UIBase UIBaseComponent;
        protected UIStatus UIStatus = UIStatus.INVALID;
        /// <summary>
        /// Incremented by every accepted show or hide; callbacks captured with an older value are
        /// ignored.
        /// </summary>
        protected int transitionVersion = 0;
        protected int orderInLayer = 0;
        /// <summary>
        /// -1 means not loaded yet; GetMappingIdentifier reads the attribute while it stays -1.
        /// </summary>
        protected long mappingIdentifier = -1;

        protected GameObject UIInstance;
        protected GameObject rootUI;
        protected Canvas UICanvas;
        protected Camera UICamera;

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, so the identifier
        /// is filled in from the attribute then.
        /// </summary>
        protected virtual void Reset()
        {
            AutoLoadMappingIdentifier();
        }

        #region INIT
        /// <summary>
        /// Rewires the events on each enable; before any instance exists, ResetUIBase returns at
        /// once.
        /// </summary>
        public void OnEnable() => ResetUIBase();
        public bool InitUIInstance()
        {
            // Relies on the enum order: any status at or after READY counts as usable as long as
            // the UIBase is linked.
            if (UIStatus >= UIStatus.READY && UIBaseComponent != null) {
                return true;
            }

            UIStatus = UIStatus.INVALID;

            CreateUIInstance();

            if (UIInstance != null) {
                UIStatus = UIStatus.READY;
                return true;
            }
            return false;
        }

        public void CreateUIInstance()
        {
            // Find rootUI
            if (rootUI == null) {
                // GameObject.Find only sees active objects, so an inactive root leads to a second
                // root being created.
                rootUI = GameObject.Find(ROOT_NAME_DEFAULT) ?? new GameObject(ROOT_NAME_DEFAULT);
            }

            UIInstance = Instantiate(UIPrefab, rootUI.transform);
            ConfigureUIBase(UIInstance);
            ConfigureUICanvas();
        }

        void ConfigureUIBase(GameObject instance)
        {
            // The UIBase must sit on the prefab's top object; GetComponent does not search
            // children.
            UIBaseComponent = instance.GetComponent<UIBase>();
            if (UIBaseComponent != null) {
                ResetUIBase();
            }
        }

        protected void ResetUIBase()
        {
            if (UIBaseComponent == null) {
                return;
            }

            // Clearing the events before adding the hooks keeps repeated calls, from OnEnable and
            // from ConfigureUIBase, from subscribing them twice; it also drops any other
            // subscribers.
            UIBaseComponent.SetHandler(this);
            OnBeginHiding = null;
            OnEndHiding = null;
            OnBeginShowing = null;
            OnEndShowing = null;
            OnBeginShowing += UIBaseComponent.OnBeginShowing;
            OnEndShowing += UIBaseComponent.OnEndShowing;
            OnBeginHiding += UIBaseComponent.OnBeginHiding;
            OnEndHiding += UIBaseComponent.OnEndHiding;
        }

        void ConfigureUICanvas()
        {
            if (UIInstance == null) {
                return;
            }

            // Canvas settings are applied only here, at creation, so SetOrderInLayer, SetUICamera
            // and the serialized canvas fields change nothing on an instance that already exists.
            UICanvas = UIBaseComponent.GetComponent<Canvas>();

            if (UICanvas != null) {
                UICanvas.renderMode = cameraRenderMode;
                UICanvas.planeDistance = cameraPlaneDistance;
                UICanvas.sortingOrder = orderInLayer;
                UICanvas.worldCamera = UICamera;
                Debug.Log($"[UIBaseHandler] Configured Canvas for UI sortingOrder: {UICanvas.sortingOrder} on UIInstance: {UIInstance.name}");
            }
        }
        #endregion

        #region LOAD
        public void SetMappingIdentifier(long identifier)
        {
            this.mappingIdentifier = identifier;
        }
        public void AutoLoadMappingIdentifier()
        {
            this.SetMappingIdentifier(LoadMappingIdentifierFromAttribute(this));
        }
        public long LoadAndReturnMappingIdentifier()
        {
            mappingIdentifier = LoadMappingIdentifierFromAttribute(this);
            return mappingIdentifier;
        }
        public long GetMappingIdentifier()
        {
            // When the type has no attribute the value stays -1, so each call repeats the
            // reflection lookup.
            if (mappingIdentifier != -1)
                return mappingIdentifier;
            else
                return LoadAndReturnMappingIdentifier();
        }
        public static long LoadMappingIdentifierFromAttribute(UIBaseHandler handler)
        {
            // Attributes on base classes count too, and only the first one found is used.
            var attributes = handler.GetType().GetCustomAttributes(typeof(UIMappingIdentifierAttribute), true);

            if (attributes.Length > 0) {
                return ((UIMappingIdentifierAttribute)attributes[0]).MappingIdentifier;
            }
            return -1;
        }

        public void SetUICanvas(Canvas UICanvas) => this.UICanvas = UICanvas;
        public void SetUICamera(Camera UICamera) => this.UICamera = UICamera;
        public void SetRootUI(GameObject rootUI) => this.rootUI = rootUI;
        public void SetOrderInLayer(int order) => orderInLayer = order;
        #endregion

        #region GETTER
        public GameObject GetUIPrefab => UIPrefab;
        public GameObject GetUIInstance() => UIInstance;
        public UIStatus GetUIStatus() => UIStatus;
        public UIHideAction GetUIHideAction() => UIHideAction;
        public UILayer GetUILayer() => UILayer;
        public int GetCameraOrderInLayer() => cameraOrderInLayer;
        public bool IsShowed() => UIStatus == UIStatus.SHOWED;
        public bool AlwaysShow => alwaysShow;
        public UIBase GetUIBase() => UIBaseComponent;
        /// <summary>
        /// A direct cast: a UIBase of another type throws InvalidCastException instead of giving
        /// null.
        /// </summary>
        public T GetUI<T>() where T : UIBase => UIBaseComponent != null ? (T)UIBaseComponent : null;
        #endregion

        #region SHOW
        public virtual void Show(ViewData viewData)
        {
            InternalShow(() => RunUIAnimation(true, viewData));
        }
        public virtual void Show(params object[] parameters)
        {
            InternalShow(() => RunUIAnimation(true, parameters));
        }

        protected void InternalShow(Action runAnimation)
        {
            // If creation fails, the status stays INVALID and the switch below does nothing.
            if (UIStatus == UIStatus.INVALID || UIBaseComponent == null) {
                InitUIInstance();
            }

            switch (UIStatus) {
                case UIStatus.INVALID:
                    break;
                case UIStatus.SHOWING:
                    break;
                case UIStatus.SHOWED:
                    break;
                case UIStatus.HIDING:
                    // Reverses a running hide: OnEndHiding fires for it before the show begins.
                    // Example: a hide started at version 3 and this show raises it to 4, so that
                    // hide's DoHideAction(3) later returns without hiding.
                    UIStatus = UIStatus.SHOWING;
                    transitionVersion++;
                    OnEndHiding?.Invoke();
                    OnBeginShowing?.Invoke();
                    runAnimation?.Invoke();
                    break;
                // A screen never shown yet has no hide to end.
                case UIStatus.READY:
                case UIStatus.HIDDEN:
                    UIStatus = UIStatus.SHOWING;
                    transitionVersion++;
                    OnBeginShowing?.Invoke();
                    runAnimation?.Invoke();
                    break;
            }
        }
        #endregion

        #region HIDE
        public virtual void Hide(ViewData viewData)
        {
            InternalHide(() => RunUIAnimation(false, viewData));
        }

        public virtual void Hide(params object[] parameters)
        {
            InternalHide(() => RunUIAnimation(false, parameters));
        }

        protected void InternalHide(Action runAnimation)
        {
            // Unlike showing, hiding never creates an instance; with no UIBase it does nothing.
            if (UIBaseComponent == null) {
                return;
            }

            switch (UIStatus) {
                case UIStatus.INVALID:
                    break;
                case UIStatus.HIDING:
                    break;
                case UIStatus.HIDDEN:
                    break;
                case UIStatus.SHOWING:
                    // Reverses a running show the same way: OnEndShowing fires first, and the
                    // bumped version voids the pending CompleteShowAction.
                    UIStatus = UIStatus.HIDING;
                    transitionVersion++;
                    OnEndShowing?.Invoke();
                    OnBeginHiding?.Invoke();
                    runAnimation?.Invoke();
                    break;
                // A screen never shown yet has no show to end.
                case UIStatus.READY:
                case UIStatus.SHOWED:
                    UIStatus = UIStatus.HIDING;
                    transitionVersion++;
                    OnBeginHiding?.Invoke();
                    runAnimation?.Invoke();
                    break;
            }
        }
        #endregion
        #region ANIMATION
        protected void RunUIAnimation(bool isShowing, ViewData viewData)
        {
            if (UIInstance == null) {
                return;
            }
            // Show data reaches the view before its show tweens start, while hide data reaches it
            // only after the hide tweens end, in DoHideAction.
            Action showViewData = () => UIBaseComponent.Show(viewData);
            Action hideViewData = () => UIBaseComponent.Hide(viewData);
            InternalRunUIAnimation(isShowing, showViewData, hideViewData);
        }

        protected void RunUIAnimation(bool isShowing, params object[] parameters)
        {
            if (UIInstance == null) {
                return;
            }
            Action showParameters = () => UIBaseComponent.Show(parameters);
            Action hideParameters = () => UIBaseComponent.Hide(parameters);

            InternalRunUIAnimation(isShowing, showParameters, hideParameters);
        }

        protected void InternalRunUIAnimation(bool isShowing, Action showAction, Action hideAction)
        {
            // Captured now so the tween callback can tell whether another transition has started
            // since.
            var currentTransitionVersion = transitionVersion;

            if (isShowing) {
                // The opposite tweens are stopped first so a reversal mid-transition does not
                // leave both sets playing.
                UIBaseComponent.EndHideAnimations();
                // Reactivates an instance that a DISABLE hide switched off.
                UIInstance.SetActive(true);
                showAction?.Invoke();
                UIBaseComponent.PlayShowAnimations(() => CompleteShowAction(currentTransitionVersion));
            } else {
                UIBaseComponent.EndShowAnimations();
                UIBaseComponent.PlayHideAnimations(() => DoHideAction(hideAction, currentTransitionVersion));
            }
        }

        void CompleteShowAction(int actionTransitionVersion)
        {
            // Only the transition that is still current may finish; otherwise the status and
            // events are left to the newer one.
            if (actionTransitionVersion != transitionVersion || UIStatus != UIStatus.SHOWING) {
                return;
            }
            UIStatus = UIStatus.SHOWED;
            OnEndShowing?.Invoke();
        }

        void DoHideAction(Action hideAction, int actionTransitionVersion)
        {
            if (actionTransitionVersion != transitionVersion || UIStatus != UIStatus.HIDING) {
                return;
            }
            // Order matters: the view receives its hide data, the status becomes HIDDEN and
            // OnEndHiding fires, all before the instance is disabled or destroyed.
            hideAction?.Invoke();
            UIStatus = UIStatus.HIDDEN;
            OnEndHiding?.Invoke();

            // Any other UIHideAction value leaves the instance active after hiding.
            switch (UIHideAction) {
                case UIHideAction.DISABLE:
                    if (UIInstance != null) {
                        UIInstance.SetActive(false);
                    }
                    break;

                case UIHideAction.DESTROY:
                    DoDestroy();
                    break;
            }
        }

        public void DoDestroy()
        {
            if (UIInstance == null) {
                return;
            }
            Destroy(UIInstance);
            // INVALID makes the next Show build a fresh instance through InitUIInstance.
            UIStatus = UIStatus.INVALID;
        }
        #endregion
    }

    /// <summary>
    /// Has no members; handlers and views only pass it through to UIBase.Show and Hide.
    /// </summary>
    public class ViewData
    {

    }
}
