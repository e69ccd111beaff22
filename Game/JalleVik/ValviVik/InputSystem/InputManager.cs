/*
 * Reads Unity Input System actions once per frame into a GameplayInputState. Other code reads it
 * through Current, and Update pushes it to an optional InputRuntimeData each frame. Update first
 * clears the button edge flags, then either zeroes Move and Look when input is off, or reads move,
 * look, pointer and buttons, and finally publishes. Configured action references are read first;
 * when they give zero or false and useFallbackBindings is set, keyboard, mouse and pointer device
 * state fills in. The runtime data switches input on and off through its InputEnabledChanged
 * event, bound in Awake and OnEnable and unbound in OnDisable.
 */
using JalleVik.ValviVik.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace JalleVik.ValviVik.InputSystem
{
    /// <summary>
    /// Managers trung tâm.
    /// 
    /// Chỉ chuẩn hóa InputAction và ghi state read-only tick hiện tại. Không xử lý gameplay trực tiếp trong class này.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/ValviVik/Input/InputManager")]

    public class InputManager : PersistentSingleton<InputManager>
    {
        #region Inspector Fields

        [Header("Runtime Data")]
        [SerializeField] private InputRuntimeData runtimeData;

        [Header("Input Actions")]
        [SerializeField] private InputActionBindings actions = new InputActionBindings();
        /// <summary>
        /// When true, a zero or false reading from a configured action is replaced by keyboard,
        /// mouse or pointer device state.
        /// </summary>
        [SerializeField] private bool useFallbackBindings = true;

        [Header("Pointer")]
        [SerializeField] private Camera worldCamera;
        /// <summary>
        /// Z of the plane that ScreenToWorld projects screen positions onto.
        /// </summary>
        [SerializeField] private float worldPlaneZ;
        /// <summary>
        /// When true, a pointer press over UI counts as not pressed for Pointer.PrimaryButton.
        /// </summary>
        [SerializeField] private bool blockPointerWhenOverUI = true;
        #endregion

        #region Fields
        private bool inputEnabled = true;
        private GameplayInputState state;
        /// <summary>
        /// Holds the previous frame's screen position for ScreenDelta. SetInputEnabled does not
        /// reset it, so the first delta after re-enabling spans the whole disabled period.
        /// </summary>
        private Vector2 lastPointerPosition;
        #endregion

        #region Properties
        /// <summary>
        /// Returns a copy of the struct, so callers cannot change the manager's state through it.
        /// </summary>
        public GameplayInputState Current => state;
        public bool IsInputEnabled => inputEnabled;
        #endregion

        #region Unity Lifecycle
        protected override void Awake()
        {
            base.Awake();
            // Awake stops here when TryGetInstance is not this component, skipping the camera
            // lookup and runtime data binding.
            if (TryGetInstance != this)
                return;

            if (worldCamera == null)
                worldCamera = Camera.main;

            BindRuntimeData();
        }

        private void OnEnable()
        {
            actions.Enable();
            // OnEnable also runs right after Awake, so binding twice is expected; BindRuntimeData
            // removes the handler before adding it, keeping one subscription.
            BindRuntimeData();
        }

        private void OnDisable()
        {
            actions.Disable();
            UnbindRuntimeData();
        }

        /// <summary>
        /// Cập nhật toàn bộ input state theo tick mỗi frame.
        /// </summary>
        private void Update()
        {
            // Edges are cleared first so each Tick below sets them for this frame only. When input
            // is off no Tick runs, so every edge stays false.
            state.ResetFrameButtons();

            if (!inputEnabled)
            {
                // Pointer and button IsPressed values are left as they are here;
                // SetInputEnabled(false) is what zeroes them.
                state.Move = Vector2.zero;
                state.Look = Vector2.zero;
                Publish();
                return;
            }

            ReadMove();
            ReadLook();
            ReadPointer();
            ReadButtons();
            Publish();
        }
        #endregion

        #region Public API
        /// <summary>
        /// Bật hoặc tắt nhận input.
        /// </summary>
        public void SetInputEnabled(bool isEnabled)
        {
            inputEnabled = isEnabled;
            // Resetting to default sets every IsPressed to false, so a button still held when
            // input returns reports WasPressedThisFrame on the first tick.
            if (!isEnabled)
                state = default;
        }
        /// <summary>
        /// Convert screen position sang world position trên plane có Z cố định.
        /// </summary>

        public Vector3 ScreenToWorld(Vector2 screenPosition)
        {
            // Returns Vector3.zero when no camera exists or the ray misses the plane, for example
            // a ray parallel to it or pointing away from it.
            Camera targetCamera = worldCamera != null ? worldCamera : Camera.main;
            if (targetCamera == null)
                return Vector3.zero;

            Ray ray = targetCamera.ScreenPointToRay(screenPosition);
            Plane plane = new Plane(Vector3.forward, new Vector3(0f, 0f, worldPlaneZ));

            if (!plane.Raycast(ray, out float distance))
                return Vector3.zero;

            return ray.GetPoint(distance);
        }
        #endregion
        #region Input Reading
        /// <summary>
        /// Đọc tín hiệu move.
        /// </summary>
        private void ReadMove()
        {
            state.Move = ReadVector2(actions.Move, Vector2.zero);
            // The keyboard fallback runs only when the action gives exactly zero. A and W together
            // give (-1, 1), which is clamped to about (-0.707, 0.707) so diagonals are not faster;
            // A and D cancel to 0.
            if (state.Move == Vector2.zero && useFallbackBindings)
            {
                Vector2 fallbackMove = Vector2.zero;
                Keyboard keyboard = Keyboard.current;

                if (keyboard != null)
                {
                    if (keyboard.aKey.isPressed || keyboard.leftArrowKey.isPressed)
                        fallbackMove.x -= 1f;

                    if (keyboard.dKey.isPressed || keyboard.rightArrowKey.isPressed)
                        fallbackMove.x += 1f;

                    if (keyboard.sKey.isPressed || keyboard.downArrowKey.isPressed)
                        fallbackMove.y -= 1f;

                    if (keyboard.wKey.isPressed || keyboard.upArrowKey.isPressed)
                        fallbackMove.y += 1f;
                }

                state.Move = Vector2.ClampMagnitude(fallbackMove, 1f);
            }
        }

        /// <summary>
        /// Đọc tín hiệu look.
        /// </summary>
        private void ReadLook()
        {
            state.Look = ReadVector2(actions.Look, Vector2.zero);
        }

        /// <summary>
        /// Đọc vị trí pointer và trạng thái primary pointer press.
        /// </summary>
        private void ReadPointer()
        {
            Vector2 screenPosition = ReadVector2(actions.PointerPosition, Vector2.zero);
            // A position of exactly (0, 0) counts as no reading, so the device position replaces
            // it.
            if (screenPosition == Vector2.zero && useFallbackBindings && Pointer.current != null)
                screenPosition = Pointer.current.position.ReadValue();
            
            bool pointerPressed = ReadButton(actions.PointerPress);
            if (!pointerPressed && useFallbackBindings && Pointer.current != null)
                pointerPressed = Pointer.current.press.isPressed;

            state.Pointer.ScreenDelta = screenPosition - lastPointerPosition;
            state.Pointer.ScreenPosition = screenPosition;
            state.Pointer.WorldPosition = ScreenToWorld(screenPosition);
            state.Pointer.IsOverUI = IsPointerOverUI();
            // Blocking turns a press over UI into false, so no press edge fires there, and moving
            // a held press onto UI fires a release edge.
            state.Pointer.PrimaryButton.Tick(pointerPressed && (!blockPointerWhenOverUI || !state.Pointer.IsOverUI));
            lastPointerPosition = screenPosition;
        }

        /// <summary>
        /// Đọc các action button.
        /// </summary>
        private void ReadButtons()
        {
            Keyboard keyboard = Keyboard.current;
            Mouse mouse = Mouse.current;
            
            state.Submit.Tick(ReadButton(actions.Submit) || (useFallbackBindings && keyboard != null && keyboard.enterKey.isPressed));
            state.Cancel.Tick(ReadButton(actions.Cancel) || (useFallbackBindings && keyboard != null && keyboard.escapeKey.isPressed));
            // In the fallback, Escape drives both Cancel and Pause in the same frame.
            state.Pause.Tick(ReadButton(actions.Pause) || (useFallbackBindings && keyboard != null && keyboard.escapeKey.isPressed));
            state.Interact.Tick(ReadButton(actions.Interact) || (useFallbackBindings && keyboard != null && keyboard.eKey.isPressed));
            state.PrimaryAction.Tick(ReadButton(actions.PrimaryAction) || (useFallbackBindings && mouse != null && mouse.leftButton.isPressed));
            state.SecondaryAction.Tick(ReadButton(actions.SecondaryAction) || (useFallbackBindings && mouse != null && mouse.rightButton.isPressed));
        }

        /// <summary>
        /// Gửi state mới nhất ra runtime data để UI/debug/system khác đọc.
        /// </summary>
        private void Publish()
        {
            // Runs even when input is disabled, so readers of the runtime data see the zeroed
            // state.
            runtimeData?.Publish(state);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Bind enable/disable event từ runtime data.
        /// </summary>
        private void BindRuntimeData()
        {
            if (runtimeData == null)
                return;

            runtimeData.InputEnabledChanged -= SetInputEnabled;
            runtimeData.InputEnabledChanged += SetInputEnabled;
            // Takes the runtime data's flag directly instead of going through SetInputEnabled, so
            // state is not reset here.
            inputEnabled = runtimeData.IsInputEnabled;
        }

        /// <summary>
        /// Remove input enabled listener khi object disable/destroy.
        /// </summary>
        private void UnbindRuntimeData()
        {
            if (runtimeData == null)
                return;

            runtimeData.InputEnabledChanged -= SetInputEnabled;
        }

        /// <summary>
        /// Kiểm tra pointer hiện tại có đang trỏ xuống UI không.
        /// </summary>
        private bool IsPointerOverUI()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Đọc Vector2 từ một action reference.
        /// </summary>
        private static Vector2 ReadVector2(InputActionReference actionReference, Vector2 fallback)
        {
            InputAction action = actionReference != null ? actionReference.action : null;
            // A missing or disabled action yields fallback, which callers treat as no input and
            // may replace with device state.
            if (action == null || !action.enabled)
                return fallback;

            return action.ReadValue<Vector2>();
        }

        /// <summary>
        /// Đọc trạng thái node pressed từ action reference.
        /// </summary>
        private static bool ReadButton(InputActionReference actionReference)
        {
            InputAction action = actionReference != null ? actionReference.action : null;
            // IsPressed follows the action's press threshold, so an analog control counts as
            // pressed only past it.
            return action != null && action.enabled && action.IsPressed();
        }
        #endregion
    }
}
