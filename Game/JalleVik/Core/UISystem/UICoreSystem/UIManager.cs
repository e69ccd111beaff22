/*
 * Central registry and display stack for UI handler prefabs. On Awake it builds a root object with
 * one child per UILayer, then scans the loaded assemblies for concrete UIBaseHandler subclasses
 * carrying the mapping, load-method and startup attributes, records their type, load method and
 * resource path by identifier, and instantiates those marked for startup. Show loads a handler on
 * demand through Addressables, Resources or the database reference, places it under its layer root
 * with a layer-offset sort order, then pushes it on a stack that back-key handling pops. The
 * registries are static, so OnRelease clears them when the manager is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace JalleVik.Core.UISystem.UICoreSystem
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/Core/UISystem/UIManager")]
    public class UIManager : Singleton<UIManager>
    {
        
        /// <summary>
        /// Supplies handler prefabs for the REFERENCE load method, looked up by mapping identifier
        /// in GetUIHandlerReference.
        /// </summary>
        [Header("UI MANAGER SETTINGS")] 
        [SerializeField] private UIHandlerDatabaseSO UIHandlerDatabaseSO;
        
        
        /// <summary>
        /// These root names are first searched for with GameObject.Find, so roots already in the
        /// scene are reused rather than duplicated.
        /// </summary>
        private static readonly string UI_ROOT_NAME = "UIROOT.CONTAINER";
        private static readonly string UI_ROOT_HANDLER_NAME = "UIROOT.CONTAINER.HANDLERS";
        /// <summary>
        /// Assemblies whose file path contains this segment are skipped by the handler scan.
        /// </summary>
        private static readonly string PLUGIN_FOLDER_KEY = "/Plugins/"; 
        /// <summary>
        /// Sort-order step between layers: MAIN adds 0, POPUP 50, NOTIFICATION 100 and SYSTEM 150
        /// to a handler's own order.
        /// </summary>
        private static readonly int BASE_LAYER_NUMBER = 50;
        
        /// <summary>
        /// Parent for instantiated handler objects; their displayed UI is attached separately to a
        /// layer root.
        /// </summary>
        private Transform GUIHandlerRoot;
        private Transform GUIRoot;

        /// <summary>
        /// These registries are static, so they are shared by every instance and last until
        /// OnRelease clears them; the stack below belongs to the instance.
        /// </summary>
        private static Dictionary<UILayer, Transform> layerRoots = new ();
        /// <summary>
        /// Live handler instances keyed by mapping identifier; there is at most one per identifier
        /// because InstantiateUIHandler skips identifiers already present.
        /// </summary>
        private static Dictionary<long, UIBaseHandler> UIHandlerClones = new ();
        /// <summary>
        /// Handlers in the order they were shown, the most recent on top; back-key navigation pops
        /// from here.
        /// </summary>
        private Stack<UIBaseHandler> stackHandler = new ();

        /// <summary>
        /// Filled by the startup scan; a later type with the same identifier overwrites the earlier
        /// one.
        /// </summary>
        private static Dictionary<long, Type> UIHandlerClasses = new ();
        private static Dictionary<Type, UILoadMethod> UIHandlerLoadMethods = new ();
        private static Dictionary<Type, string> UIHandlerResourcePaths = new ();

        /// <summary>
        /// Raised at the end of Awake once registration is done and startup loads were requested;
        /// Addressable loads may still be pending when it fires.
        /// </summary>
        public static event Action OnInitialized; 
        
        /// <summary>
        /// The getters return the live dictionaries, so a caller that changes one changes the
        /// manager's state.
        /// </summary>
        public static Dictionary<UILayer, Transform> GetUILayerRoots()
        {
            return layerRoots;
        }
        
        public static Dictionary<long, UIBaseHandler> GetUIHandlers()
        {
            return UIHandlerClones;
        }
        
        public static Dictionary<long, Type> GetUIHandlerClasses()
        {
            return UIHandlerClasses;
        }
        
        public static Dictionary<Type, UILoadMethod> GetUIHandlerLoadMethods()
        {
            return UIHandlerLoadMethods;
        }
        
        public static Dictionary<Type, string> GetUIHandlerResourcePaths()
        {
            return UIHandlerResourcePaths;
        }

        /// <summary>
        /// RemoveHandlerFromStack replaces the stack object, so a reference taken from this
        /// property earlier no longer reflects later changes.
        /// </summary>
        public Stack<UIBaseHandler> StackHandler => stackHandler;
        
        public bool IsInitialized { get; private set; }
        
        protected override void Awake()
        {
            base.Awake();
            // Layer roots must exist before the scan, because Resources and reference loads
            // instantiate at once and parent the handler's UI to its layer root.
            CreateUILayerRoot();
            OnInit();

            // IsInitialized turns true before subscribers fire, so a handler of this event reads
            // true.
            IsInitialized = true;
            OnInitialized?.Invoke();
        }
        
        private void CreateUILayerRoot()
        {
            // GameObject.Find returns null when nothing has the name, which falls through to
            // creating a new object.
            GUIRoot = GameObject.Find(UI_ROOT_NAME)?.transform ?? new GameObject(UI_ROOT_NAME).transform;
            GUIHandlerRoot = GameObject.Find(UI_ROOT_HANDLER_NAME)?.transform ?? new GameObject(UI_ROOT_HANDLER_NAME).transform;
            
            // Both roots become children of the manager, so they are destroyed along with it.
            GUIRoot.SetParent(transform);
            GUIHandlerRoot.SetParent(transform);

            foreach (UILayer layer in Enum.GetValues(typeof(UILayer)))
            {
                // Layers already in the static dictionary are skipped, so their roots are neither
                // recreated nor reparented.
                if (!layerRoots.ContainsKey(layer))
                {
                    // For example the POPUP layer gets the name "[CONTAINER] UIRoot.layer ~
                    // POPUP".
                    var layerRootName = "[CONTAINER] UIRoot.layer ~ " + layer.ToString();
                    
                    Transform layerRoot = GameObject.Find(layerRootName)?.transform ?? new GameObject(layerRootName).transform;
                    layerRoots[layer] = layerRoot;
                    layerRoot.SetParent(GUIRoot);
                }
            }
        }

        /// <summary>
        /// Calling this again rescans; startup handlers that already have an instance are not
        /// loaded twice.
        /// </summary>
        public void OnInit()
        {
            LoadAllGUIHandlersOnStartup();
        }
        protected virtual void LoadAllGUIHandlersOnStartup()
        {
            // Dynamic assemblies throw NotSupportedException when Location is read and are
            // excluded by the catch; assemblies with an empty Location or a plugin-folder path are
            // dropped too.
            List<Type> types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a =>
                {
                    try
                    {
                        return !string.IsNullOrEmpty(a.Location) && !a.Location.Contains(PLUGIN_FOLDER_KEY);
                    }
                    catch (NotSupportedException) //dynamic Assembly excluded...
                    {
                        return false;
                    }
                })
                .SelectMany(a => a.GetTypes()).ToList();

            foreach (Type type in types)
            {
                // Keeps only concrete subclasses of UIBaseHandler, not the base class itself.
                if (type.IsClass && !type.IsAbstract && typeof(UIBaseHandler).IsAssignableFrom(type) && type != typeof(UIBaseHandler))
                {
                    var loadOnStartupAttribute = type.GetCustomAttribute<UILoadOnStartupAttribute>();
                    var mappingAttribute = type.GetCustomAttribute<UIMappingIdentifierAttribute>();
                    var loadMethodAttribute = type.GetCustomAttribute<UILoadMethodAttribute>(); 
                    var resourcePathAttribute = type.GetCustomAttribute<UILoadResourcePathAttribute>(); 

                    // All three attributes are required; a class missing one is not registered at
                    // all, so later Show calls for its identifier find no type. The resource path
                    // is optional.
                    if (loadOnStartupAttribute != null && mappingAttribute != null && loadMethodAttribute != null)
                    {
                        UIHandlerClasses[mappingAttribute.MappingIdentifier] = type;
                        UIHandlerLoadMethods[type] =  loadMethodAttribute.LoadMethod;
                        // A missing path attribute is stored as an empty string, which
                        // Resources.Load treats as a path that finds no prefab.
                        UIHandlerResourcePaths[type] = resourcePathAttribute?.ResourcePath ?? string.Empty;

                        // This check happens before loading; InstantiateUIHandler checks again
                        // because an Addressable load completes later.
                        if (loadOnStartupAttribute.IsLoadOnStartup && !UIHandlerClones.ContainsKey(mappingAttribute.MappingIdentifier))
                        {
                            // The callback runs immediately for RESOURCES and REFERENCE and only
                            // when the asset arrives for ADDRESSABLE.
                            LoadGUIBaseHandler(type, mappingAttribute.MappingIdentifier, loadMethodAttribute.LoadMethod, (prefab) =>
                            {
                                InstantiateUIHandler(prefab, mappingAttribute.MappingIdentifier);
                            });
                        }
                    }
                }
            }
        }

        private void InstantiateUIHandler(GameObject prefab, long mappingIdentifier)
        {
            // Guards against duplicates: if two Show calls for one identifier both start an
            // Addressable load, the second completed prefab is discarded here.
            if (prefab == null || UIHandlerClones.ContainsKey(mappingIdentifier))
            {
                return;
            }

            // A prefab without a UIBaseHandler on its root object is ignored and nothing is
            // registered.
            if (prefab.GetComponent<UIBaseHandler>() == null)
            {
                return;
            }
            
            var clone = Instantiate(prefab, GUIHandlerRoot).GetComponent<UIBaseHandler>();
            // The prefab's own order is read before SetOrderInLayer, so the layer offset is
            // applied once to the original value.
            int originalOrder = clone.GetCameraOrderInLayer();
            
            UIHandlerClones[mappingIdentifier] = clone; 
            clone.SetRootUI(GetGUILayerRoot(clone.GetUILayer()).gameObject);
            // For example a handler with order 3 on the POPUP layer gets 3 + 50 = 53.
            clone.SetOrderInLayer(GetOrderByLayer(originalOrder, clone.GetUILayer()));
            // Camera.main is read at instantiation, so a handler created while no camera is tagged
            // MainCamera receives null.
            clone.SetUICamera(Camera.main);
        }

        /// <summary>
        /// Every loader returns null, so the prefab reaches the caller only through
        /// actionOnCompleted; an unknown load method never calls it.
        /// </summary>
        private UIBaseHandler LoadGUIBaseHandler(Type type, long mappingIdentifier, UILoadMethod loadMethod, Action<GameObject> actionOnCompleted = null)
        {
            // ADDRESSABLE uses the type's simple name, without namespace, as the address key;
            // RESOURCES uses the path from the type's attribute.
            return loadMethod switch
            {
                UILoadMethod.ADDRESSABLE => LoadGUIBaseHandlerAddressable(type.Name, actionOnCompleted),
                UILoadMethod.RESOURCES => LoadGUIBaseHandlerResource(GetResourcePathHandler(type), actionOnCompleted),
                // The requested identifier is used as is, since an unregistered one has no type.
                UILoadMethod.REFERENCE => LoadGUIBaseHandlerReference(mappingIdentifier, actionOnCompleted),
                _ => null
            };
        }
        
        private UIBaseHandler LoadGUIBaseHandlerAddressable(string addressablePath, Action<GameObject> actionOnCompleted = null)
        {
            Debug.Log($"[UIManager] Loading GUI Handler Addressable: {addressablePath}");
            
            // The callback runs only on success; a failed load produces no instance and no show.
            Addressables.LoadAssetAsync<GameObject>(addressablePath).Completed += handle => {
                if (handle.Status == AsyncOperationStatus.Succeeded)
                {
                    actionOnCompleted?.Invoke(handle.Result);
                }
            };
            
            return null;
        }

        private UIBaseHandler LoadGUIBaseHandlerResource(string resourcePath, Action<GameObject> actionOnCompleted = null)
        {
            Debug.Log($"[UIManager] Loading GUI Handler Resource: {resourcePath}");

            // Resources.Load returns null for a path it cannot find; the callback still runs and
            // InstantiateUIHandler returns early on the null prefab.
            GameObject prefab = Resources.Load<GameObject>(resourcePath);
            actionOnCompleted?.Invoke(prefab);
            
            return null;
        }

        private UIBaseHandler LoadGUIBaseHandlerReference(long mappingIdentifier, Action<GameObject> actionOnCompleted = null)
        {
            Debug.Log($"[UIManager] Loading GUI Handler Reference: {mappingIdentifier}");

            var guiReference = GetUIHandlerReference(mappingIdentifier);

            // No callback when the database has no entry for this identifier.
            if (guiReference != null)
            {
                actionOnCompleted?.Invoke(guiReference.gameObject);
            }
            
            return null;
        }
        
        public Transform GetGUILayerRoot(UILayer layer)
        {
            // Returns null for a layer that has no root.
            return layerRoots.GetValueOrDefault(layer);
        }

        public int GetOrderByLayer(int order, UILayer layer)
        {
            // A layer value not listed keeps the order unchanged.
            return layer switch
            {
                UILayer.MAIN => order + 0,
                UILayer.POPUP => order + BASE_LAYER_NUMBER,
                UILayer.NOTIFICATION => order + BASE_LAYER_NUMBER * 2,
                UILayer.SYSTEM => order + BASE_LAYER_NUMBER * 3,
                _ => order
            };
        }

        public bool StackHasHandlers()
        {
            return stackHandler.Count > 0;
        }

        public bool IsStackContainsHandler(UIBaseHandler handler)
        {
            return handler != null && stackHandler.Contains(handler);
        }

        public bool IsStackContainsHandler(long mappingIdentifier)
        {
            // Matches by identifier, so it finds a handler without holding a reference to it.
            return stackHandler.Any(handler => handler.GetMappingIdentifier() == mappingIdentifier);
        }
        
        public bool IsStackTopHandler(UIBaseHandler handler)
        {
            return stackHandler.Count > 0 && stackHandler.Peek() == handler;
        }
        
        public bool IsStackTopHandler(long mappingIdentifier)
        {
            return stackHandler.Count > 0 && stackHandler.Peek().GetMappingIdentifier() == mappingIdentifier;
        }

        public UIBaseHandler PopHandler()
        {
            // Returns null on an empty stack instead of throwing like Stack.Pop.
            return stackHandler.Count <= 0 ? null : stackHandler.Pop();
        }

        public UIBaseHandler PeekHandler()
        {
            return stackHandler.Count <= 0 ? null : stackHandler.Peek();
        }

        public void PushHandlerToStack(UIBaseHandler handler)
        {
            // No duplicate check here; HandleShow avoids pushing a handler that is already showing
            // or showed.
            stackHandler.Push(handler);
        }

        public void ClearStack()
        {
            stackHandler.Clear();
        }

        /// <summary>
        /// The enumeration runs top-first, so it is reversed to rebuild the kept entries in their
        /// order.
        /// </summary>
        public void RemoveHandlerFromStack(UIBaseHandler handlerToRemove)
        {
            if (handlerToRemove == null || !stackHandler.Contains(handlerToRemove))
            {
                return;
            }

            // Example: top-first A, B, C with B removed gives A, C; reversed it is C, A, and the
            // new stack pushes C then A, so A is on top again. All occurrences of the handler are
            // dropped.
            stackHandler = new Stack<UIBaseHandler>(stackHandler.Where(handler => handler != handlerToRemove).Reverse());
        }

        public void HideTopHandlerInStack()
        {
            if (stackHandler.Count <= 0)
            {
                return;
            }

            // Hides the top without popping it, so it stays on the stack.
            PeekHandler()?.Hide();
        }

        public void BackKeyPressed()
        {
            if (stackHandler.Count <= 0)
            {
                return;
            }

            // Example: with C on top of B and A, C is popped and hidden, then B is shown again.
            PopHandler()?.Hide();
            
            if (stackHandler.Count > 0)
            {
                PeekHandler()?.Show();
            }
        }
        
        public T GetGUI<T>(long mapId) where T : UIBase
        {
            // Null when no handler is loaded for the identifier.
            return GetHandler<UIBaseHandler>(mapId)?.GetUI<T>();
        }

        public T GetHandler<T>(long mapId) where T : UIBaseHandler
        {
            // The cast with as gives null when the loaded handler is not a T, which looks the same
            // as not loaded.
            return UIHandlerClones.TryGetValue(mapId, out var handler) ? handler as T : null;
        }

        public Type GetTypeHandler(long mapId)
        {
            return UIHandlerClasses.GetValueOrDefault(mapId);
        }

        public long GetMappingIdentifier(Type type)
        {
            // Linear scan of the registry; an unregistered type returns 0, the default key.
            return UIHandlerClasses.FirstOrDefault(kv => kv.Value == type).Key;
        }

        public string GetResourcePathHandler(Type type)
        {
            return UIHandlerResourcePaths.TryGetValue(type, out var path) ? path : string.Empty;
        }

        public UIBaseHandler GetUIHandlerReference(long mapId)
        {
            return UIHandlerDatabaseSO.GetUIHandlerReference(mapId);
        }

        public UILoadMethod GetLoadMethodHandler(long mappingIdentifier)
        {
            var type = GetTypeHandler(mappingIdentifier);
            // Falls back to REFERENCE for an unregistered identifier, so showing it still tries
            // the handler database.
            return type != null && UIHandlerLoadMethods.TryGetValue(type, out var loadMethod) ? loadMethod : UILoadMethod.REFERENCE;
        }

        public bool IsHandlerLoaded(long mappingIdentifier)
        {
            return UIHandlerClones.ContainsKey(mappingIdentifier);
        }

        public bool IsHandlerLoaded<T>(long mappingIdentifier) where T : UIBaseHandler
        {
            return GetHandler<T>(mappingIdentifier) != null;
        }
        
        public UIStatus GetHandlerStatus(long mappingIdentifier)
        {
            // An identifier with no loaded handler counts as HIDDEN.
            return GetHandler<UIBaseHandler>(mappingIdentifier)?.GetUIStatus() ?? UIStatus.HIDDEN;
        }

        public bool IsShowedUI(long mappingIdentifier)
        {
            return GetHandlerStatus(mappingIdentifier) == UIStatus.SHOWED;
        }

        public bool IsShowingUI(long mappingIdentifier)
        {
            return GetHandlerStatus(mappingIdentifier) == UIStatus.SHOWING;
        }

        public bool IsHidingUI(long mappingIdentifier)
        {
            return GetHandlerStatus(mappingIdentifier) == UIStatus.HIDING;
        }

        public bool IsHiddenUI(long mappingIdentifier)
        {
            return GetHandlerStatus(mappingIdentifier) == UIStatus.HIDDEN;
        }
        
        public bool HaveUIShow(long mappingIdentifier)
        {
            // True when a handler is loaded and hidden or hiding.
            return IsHandlerLoaded(mappingIdentifier) && (IsHidingUI(mappingIdentifier) || IsHiddenUI(mappingIdentifier));
        }
        
        public bool HaveUIHide(long mappingIdentifier)
        {
            // True when a handler is loaded and showed or showing.
            return IsHandlerLoaded(mappingIdentifier) && (IsShowedUI(mappingIdentifier) || IsShowingUI(mappingIdentifier));
        }

        public void Show(long mappingIdentifier, ViewData viewData)
        {
            ProcessShow(mappingIdentifier, false, viewData);
        }
        
        public void Show(long mappingIdentifier, params object[] parameters)
        {
            ProcessShow(mappingIdentifier, false, null, parameters);
        }

        /// <summary>
        /// Like Show, but first hides the current top of the stack so a later back key can return
        /// to it.
        /// </summary>
        public void ShowWithBackKey(long mappingIdentifier, ViewData viewData)
        {
            ProcessShow(mappingIdentifier, true, viewData);
        }
        
        public void ShowWithBackKey(long mappingIdentifier, params object[] parameters)
        {
            ProcessShow(mappingIdentifier, true, null, parameters);
        }
        
        private void ProcessShow(long mappingIdentifier, bool useBackKey, ViewData viewData = null, params object[] parameters)
        {
            // An already loaded handler is shown at once; otherwise it is loaded first and shown
            // from the load callback, possibly later.
            var handler = GetHandler<UIBaseHandler>(mappingIdentifier);

            if (handler != null)
            {
                HandleShow(handler, useBackKey, viewData, parameters);
                return;
            }

            // For an unregistered identifier the type is null, and only the REFERENCE path runs,
            // which does not use the type.
            var type = GetTypeHandler(mappingIdentifier);
            var loadMethod = GetLoadMethodHandler(mappingIdentifier);
            
            LoadGUIBaseHandler(type, mappingIdentifier, loadMethod,prefab =>
            {
                InstantiateUIHandler(prefab, mappingIdentifier);
                // Looked up again because InstantiateUIHandler may have refused the prefab, in
                // which case this lookup is null and HandleShow does nothing.
                HandleShow(GetHandler<UIBaseHandler>(mappingIdentifier), useBackKey, viewData, parameters);
            });
        }
        
        private void HandleShow(UIBaseHandler handler, bool useBackKey, ViewData viewData = null, params object[] parameters)
        {
            // A refused or missing prefab leaves no handler, so there is nothing to show.
            if (handler == null)
            {
                return;
            }

            var mappingIdentifier = handler.GetMappingIdentifier();
            
            // A handler already visible or appearing is left alone and not pushed a second time.
            if (IsShowedUI(mappingIdentifier) || IsShowingUI(mappingIdentifier))
            {
                return;
            }
            
            if (useBackKey)
            {
                // The previous top is hidden directly, not through HandleHide, so it stays on the
                // stack and BackKeyPressed can show it again.
                HideTopHandlerInStack();
            }

            // ViewData takes precedence over the parameter array.
            if (viewData != null)
            {
                handler.Show(viewData);
            }
            // A params overload receives an empty array, not null, so parameters are used only
            // when no ViewData was passed.
            else if (parameters != null)
            {
                handler.Show(parameters);
            }
            
            // Every shown handler is pushed, with or without the back key, so plain Show calls
            // also enter the back-key stack.
            PushHandlerToStack(handler);
        }

        public void Hide(long mappingIdentifier, ViewData viewData)
        {
            HandleHide(mappingIdentifier, handler => handler.Hide(viewData));
        }

        public void Hide(long mappingIdentifier, params object[] parameters)
        {
            HandleHide(mappingIdentifier, handler => handler.Hide(parameters));
        }
        
        private void HandleHide(long mappingIdentifier, Action<UIBaseHandler> hideAction)
        {
            // Unloaded, hidden or hiding handlers are skipped, leaving the stack untouched.
            if (!IsHandlerLoaded(mappingIdentifier) || IsHiddenUI(mappingIdentifier) || IsHidingUI(mappingIdentifier))
            {
                return;
            }
            
            var handler = GetHandler<UIBaseHandler>(mappingIdentifier);
            // The handler leaves the stack before its Hide runs.
            RemoveHandlerFromStack(handler);
            hideAction?.Invoke(handler);
        }

        /// <summary>
        /// Every loaded handler is taken off the stack, including ignored ones, which stay visible
        /// but leave back-key navigation; an identifier in both lists is destroyed, since
        /// forceDestroy is checked first.
        /// </summary>
        public void HideAllGUI(List<long> ignores = null, List<long> forceDestroy = null)
        {
            foreach (var handler in UIHandlerClones.Values)
            {
                // Destroyed Unity objects compare equal to null, so such entries are skipped.
                if (handler == null)
                {
                    continue;
                }

                bool isForceDestroy = forceDestroy?.Contains(handler.GetMappingIdentifier()) ?? false;
                bool isIgnored = ignores?.Contains(handler.GetMappingIdentifier()) ?? false;

                RemoveHandlerFromStack(handler);
            
                if (isForceDestroy)
                {
                    handler.DoDestroy();
                }
                else if (!isIgnored)
                {
                    handler.Hide();
                }
            }
        }
        
        public void CloseAll()
        {
            // Handlers flagged AlwaysShow become the ignore list, so they remain shown while every
            // other handler is hidden.
            var alwaysShownIds = UIHandlerClones.Values
                .Where(handler => handler != null && handler.AlwaysShow)
                .Select(handler => handler.GetMappingIdentifier())
                .ToList();

            HideAllGUI(alwaysShownIds);
        }

        private void OnDestroy()
        {
            OnRelease();
        }

        public void OnRelease()
        {
            // Clearing the static registries lets a later manager rescan and rebuild its layer
            // roots from empty; until then GetHandler returns null for every identifier.
            layerRoots.Clear();
            UIHandlerClones.Clear();
            stackHandler.Clear();
            UIHandlerClasses.Clear();
            UIHandlerLoadMethods.Clear();
            UIHandlerResourcePaths.Clear();
            IsInitialized = false;
        }
    }
}
