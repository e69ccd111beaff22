/*
 * Moves a single camera and controls its orthographic zoom. Each LateUpdate writes a base position
 * plus a shake offset to the camera. The base position comes from following a target with
 * SmoothDamp, from snapping or from teleporting, and it is clamped by the bounds. A shake
 * coroutine writes the offset. The offset last written is remembered, so the next frame subtracts
 * it to get the un-shaken base back. Starting a new zoom or shake stops the one that is running.
 * Requests can also arrive through a CameraRuntimeData asset, whose events are bound in Awake and
 * OnEnable and unbound in OnDisable.
 */
using System.Collections;
using UnityEngine;

namespace JalleVik.ValviVik.CameraSystem
{
    [DisallowMultipleComponent]
    [AddComponentMenu("PribeNo/ValviVik/Camera/CameraManager")]
    public class CameraManager : Utils.PersistentSingleton<CameraManager>
    {
        [Header("References")]
        [SerializeField] private Camera targetCamera;
        [SerializeField] private CameraRuntimeData runtimeData;

        [Header("Follow")]
        [SerializeField] private Transform followTarget;
        [SerializeField] private CameraFollowSettings followSettings = CameraFollowSettings.Default;
        [SerializeField] private CameraBounds2D bounds = CameraBounds2D.Disabled;

        [Header("Zoom")]
        [SerializeField, Min(0.01f)] private float defaultOrthographicSize = 5f;
        [SerializeField, Min(0.01f)] private float minOrthographicSize = 1f;
        [SerializeField, Min(0.01f)] private float maxOrthographicSize = 20f;

        [Header("Viewport")]
        [SerializeField] private CameraViewportPadding viewportPadding = CameraViewportPadding.Zero;
        [SerializeField] private bool useWorldPlaneForPerspective = true;
        [SerializeField] private float worldPlaneZ = 0f;

        /// <summary>
        /// SmoothDamp's velocity state. It is zeroed whenever the target or position changes
        /// abruptly, so no leftover speed carries over.
        /// </summary>
        private Vector3 followVelocity;
        /// <summary>
        /// The camera position without shake, clamped by the bounds when it comes from the current
        /// position, a follow target or a teleport.
        /// </summary>
        private Vector3 basePosition;
        /// <summary>
        /// Current shake displacement, written by ShakeRoutine and zero when no shake is running.
        /// </summary>
        private Vector3 shakeOffset;
        /// <summary>
        /// The shake offset last written to the camera, which its position still holds after the
        /// shake routine has moved on to the next offset.
        /// </summary>
        private Vector3 appliedShakeOffset;
        /// <summary>
        /// Handles of the running routines, null when idle, so a new request can stop the old one.
        /// </summary>
        private Coroutine shakeCoroutine;
        private Coroutine zoomCoroutine;

        public Camera TargetCamera => targetCamera;
        public Transform FollowTarget => followTarget;
        public CameraBounds2D Bounds => bounds;

        /// <summary>
        /// Assigning through this property or the per-side setters below does not raise
        /// ViewportPaddingChanged. Only SetViewportPadding does.
        /// </summary>
        public CameraViewportPadding ViewportPadding { get => viewportPadding; set => viewportPadding = value; }
        public event System.Action<CameraViewportPadding> ViewportPaddingChanged;
        public void SetViewportPaddingLeft(float left) => viewportPadding.Left = left;
        public void SetViewportPaddingRight(float right) => viewportPadding.Right = right;
        public void SetViewportPaddingTop(float top) => viewportPadding.Top = top;
        public void SetViewportPaddingBottom(float bottom) => viewportPadding.Bottom = bottom;

        public bool HasFollowTarget => followTarget != null;

        /// <summary>
        /// Returns the camera's visible world rect in world units (x = left, y = bottom, width, height).
        ///
        /// - Orthographic: always accurate (size + aspect).
        /// - Perspective: requires useWorldPlaneForPerspective == true and worldPlaneZ set
        ///   to the Z depth of your game plane. Returns Rect.zero if not enabled.
        /// </summary>
        public Rect GetCameraWorldRect()
        {
            if (targetCamera == null) return Rect.zero;

            if (targetCamera.orthographic)
            {
                // Example: size 5 with aspect 16/9 gives halfW 8.89, so a camera at the origin
                // yields Rect(-8.89, -5, 17.78, 10).
                float halfH = targetCamera.orthographicSize;
                float halfW = halfH * targetCamera.aspect;
                Vector3 camPos = targetCamera.transform.position;
                return new Rect(camPos.x - halfW, camPos.y - halfH, halfW * 2f, halfH * 2f);
            }

            // A perspective camera returns Rect.zero unless plane projection is turned on.
            if (!useWorldPlaneForPerspective) return Rect.zero;
            return GetCameraWorldRectAtZ(worldPlaneZ);
        }

        /// <summary>
        /// Returns the visible world rect on an explicit Z depth instead of the inspector-configured plane.
        ///
        /// Only meaningful for perspective cameras — orthographic cameras ignore zPlane.
        /// </summary>
        public Rect GetCameraWorldRectAtZ(float zPlane)
        {
            if (targetCamera == null) return Rect.zero;

            Camera cam = targetCamera;

            // Cast all 4 screen corners into world space on the Z plane.
            // This handles perspective distortion correctly —
            // corners on the near edge of the plane will be wider than corners on the far edge.
            Vector3[] corners = new Vector3[4];
            // Each screen corner is projected onto the world plane z = zPlane.
            corners[0] = ScreenPointToPlane(cam, new Vector2(0,              0),               zPlane); // bottom-left
            corners[1] = ScreenPointToPlane(cam, new Vector2(cam.pixelWidth, 0),               zPlane); // bottom-right
            corners[2] = ScreenPointToPlane(cam, new Vector2(0,              cam.pixelHeight), zPlane); // top-left
            corners[3] = ScreenPointToPlane(cam, new Vector2(cam.pixelWidth, cam.pixelHeight), zPlane); // top-right

            // The result is the axis-aligned box around the four projected corners.
            float xMin = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
            float xMax = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
            float yMin = Mathf.Min(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
            float yMax = Mathf.Max(corners[0].y, corners[1].y, corners[2].y, corners[3].y);

            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        private static Vector3 ScreenPointToPlane(Camera cam, Vector2 screenPoint, float zPlane)
        {
            Ray ray = cam.ScreenPointToRay(screenPoint);
            // Plane facing the camera (normal = forward), located at zPlane depth
            Plane plane = new Plane(Vector3.forward, new Vector3(0, 0, zPlane));
            // When a corner's ray does not hit the plane, the world origin is used for that
            // corner, and it still takes part in the min/max box.
            if (plane.Raycast(ray, out float dist))
                return ray.GetPoint(dist);
            return Vector3.zero;
        }

        /// <summary>
        /// Returns the camera world rect after applying viewportPadding.
        /// Use this instead of GetCameraWorldRect() to respect the configured padding.
        /// </summary>
        public Rect GetCameraWorldRectWithPadding() => viewportPadding.Apply(GetCameraWorldRect());
        /// <summary>
        /// Same as above, but with caller-supplied padding instead of the stored value.
        /// </summary>
        public Rect GetCameraWorldRectWithPadding(CameraViewportPadding padding) => padding.Apply(GetCameraWorldRect());
        /// <summary>
        /// The only setter that notifies ViewportPaddingChanged listeners.
        /// </summary>
        public void SetViewportPadding(CameraViewportPadding padding)
        {
            viewportPadding = padding;
            ViewportPaddingChanged?.Invoke(viewportPadding);
        }

        protected override void Awake()
        {
            base.Awake();
            // When another instance holds the singleton, this one skips camera and event setup.
            if (TryGetInstance != this) return;

            if (targetCamera == null)
                targetCamera = Camera.main;

            // The camera's starting size replaces the inspector default, so ResetZoom returns to
            // the size the scene began with.
            if (targetCamera != null && targetCamera.orthographic)
                defaultOrthographicSize = targetCamera.orthographicSize;

            // Seeds the base position from the camera so that the first frame does not jump.
            if (targetCamera != null)
                basePosition = targetCamera.transform.position - shakeOffset;

            BindRuntimeData();
        }

        /// <summary>
        /// Binding is also done in Awake. BindRuntimeData unsubscribes before subscribing, so
        /// running both does not register handlers twice.
        /// </summary>
        private void OnEnable() => BindRuntimeData();
        private void OnDisable() => UnbindRuntimeData();

        /// <summary>
        /// Runs after Update, so a target moved this frame is followed in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            if (targetCamera == null) return;

            UpdateBasePosition();
            targetCamera.transform.position = basePosition + shakeOffset;
            // Remembered so the next UpdateBasePosition can strip this shake from the camera
            // position.
            appliedShakeOffset = shakeOffset;
        }

        /// <summary>
        /// Only swaps the reference. The base position and velocity are left as they are.
        /// </summary>
        public void SetCamera(Camera camera) => targetCamera = camera;

        public void Follow(Transform target)
        {
            Follow(target, followSettings);
        }

        /// <summary>
        /// Velocity is reset so that the damping toward the new target starts from rest.
        /// </summary>
        public void Follow(Transform target, CameraFollowSettings settings)
        {
            followTarget = target;
            followSettings = settings;
            followVelocity = Vector3.zero;
        }

        public void StopFollow()
        {
            followTarget = null;
            followVelocity = Vector3.zero;
        }

        /// <summary>
        /// Jumps straight to the desired follow position and skips smoothing.
        /// </summary>
        public void SnapToTarget()
        {
            if (targetCamera == null || followTarget == null) return;

            basePosition = GetDesiredFollowPosition();
            targetCamera.transform.position = basePosition + shakeOffset;
            appliedShakeOffset = shakeOffset;
            followVelocity = Vector3.zero;
        }

        /// <summary>
        /// With a follow target still set, the next LateUpdate damps the camera from here back
        /// toward the target.
        /// </summary>
        public void Teleport(Vector3 position)
        {
            basePosition = bounds.Clamp(position);
            followVelocity = Vector3.zero;

            if (targetCamera != null)
            {
                targetCamera.transform.position = basePosition + shakeOffset;
                appliedShakeOffset = shakeOffset;
            }
        }

        public void SetBounds(CameraBounds2D cameraBounds)
        {
            bounds = cameraBounds;
        }

        public void ClearBounds()
        {
            bounds = CameraBounds2D.Disabled;
        }

        public void SetOrthographicSize(float size, float duration = 0f)
        {
            if (targetCamera == null || !targetCamera.orthographic) return;

            // Example: with limits 1 to 20, a request of 30 becomes 20.
            size = Mathf.Clamp(size, minOrthographicSize, maxOrthographicSize);

            if (zoomCoroutine != null)
                StopCoroutine(zoomCoroutine);

            // A positive duration animates the change. Otherwise no routine is kept and the size
            // is set on the next lines.
            zoomCoroutine = duration <= 0f
                ? null
                : StartCoroutine(ZoomRoutine(size, duration));

            if (duration <= 0f)
                targetCamera.orthographicSize = size;
        }

        public void ResetZoom(float duration = 0f)
        {
            SetOrthographicSize(defaultOrthographicSize, duration);
        }

        /// <summary>
        /// A new shake replaces the running one. The offset stays at its last value until the new
        /// routine's first step.
        /// </summary>
        public void Shake(CameraShakeSettings settings)
        {
            if (shakeCoroutine != null)
                StopCoroutine(shakeCoroutine);

            shakeCoroutine = StartCoroutine(ShakeRoutine(settings));
        }

        /// <summary>
        /// The offset is zeroed at once, and the camera drops the shake on the next LateUpdate.
        /// </summary>
        public void StopShake()
        {
            if (shakeCoroutine != null)
            {
                StopCoroutine(shakeCoroutine);
                shakeCoroutine = null;
            }

            shakeOffset = Vector3.zero;
        }

        private void UpdateBasePosition()
        {
            if (followTarget == null)
            {
                // Without a target, the camera stays wherever it is, only pulled inside bounds.
                // The shake it holds is removed first so it is not clamped into the base.
                basePosition = bounds.Clamp(targetCamera.transform.position - appliedShakeOffset);
                return;
            }

            Vector3 desired = GetDesiredFollowPosition();

            // Zero or negative smoothing makes the camera jump to the target every frame.
            if (followSettings.SmoothTime <= 0f)
            {
                basePosition = desired;
                return;
            }

            // Damping starts from the camera's actual position minus last frame's shake, so the
            // shake is not fed back into the follow.
            basePosition = Vector3.SmoothDamp(
                targetCamera.transform.position - appliedShakeOffset,
                desired,
                ref followVelocity,
                followSettings.SmoothTime);
        }

        private Vector3 GetDesiredFollowPosition()
        {
            // Current position for the axes that are not followed. Example: with the default
            // settings, FollowZ is false, so the -10 z offset is ignored and the camera keeps its
            // own z.
            Vector3 current = targetCamera != null
                ? targetCamera.transform.position - appliedShakeOffset
                : basePosition;

            Vector3 desired = followTarget.position + followSettings.Offset;

            if (!followSettings.FollowX) desired.x = current.x;
            if (!followSettings.FollowY) desired.y = current.y;
            if (!followSettings.FollowZ) desired.z = current.z;

            return bounds.Clamp(desired);
        }

        private IEnumerator ShakeRoutine(CameraShakeSettings settings)
        {
            // Negative values are treated as zero, and frequency is raised to at least 1.
            float duration = Mathf.Max(0f, settings.Duration);
            float strength = Mathf.Max(0f, settings.Strength);
            float frequency = Mathf.Max(1f, settings.Frequency);

            // A zero duration or strength ends at once with the offset cleared.
            if (duration <= 0f || strength <= 0f)
            {
                shakeOffset = Vector3.zero;
                shakeCoroutine = null;
                yield break;
            }

            float elapsed = 0f;
            // Separate random seeds give X and Y different noise rows, so the axes do not move in
            // step.
            float seedX = Random.value * 100f;
            float seedY = Random.value * 100f;

            while (elapsed < duration)
            {
                // Unscaled time lets a shake keep running while the time scale is zero.
                float delta = settings.UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                elapsed += delta;

                float normalized = Mathf.Clamp01(elapsed / duration);
                float decay = 1f - normalized;

                // Perlin noise of roughly 0 to 1 is remapped to roughly -1 to 1.
                float x = (Mathf.PerlinNoise(seedX, elapsed * frequency) - 0.5f) * 2f;
                float y = (Mathf.PerlinNoise(seedY, elapsed * frequency) - 0.5f) * 2f;

                // The decay is linear. Example: strength 0.25 and duration 0.28 give at most 0.125
                // on each axis when elapsed is 0.14.
                shakeOffset = new Vector3(x, y, 0f) * strength * decay;
                yield return null;
            }

            shakeOffset = Vector3.zero;
            shakeCoroutine = null;
        }

        private IEnumerator ZoomRoutine(float targetSize, float duration)
        {
            // Starting from the current size lets an interrupted zoom continue smoothly from
            // wherever it stopped.
            float startSize = targetCamera.orthographicSize;
            float elapsed = 0f;

            while (elapsed < duration)
            {
                // Zoom always runs on unscaled time, so it finishes even while the game is paused.
                elapsed += Time.unscaledDeltaTime;
                float normalized = Mathf.Clamp01(elapsed / duration);
                targetCamera.orthographicSize = Mathf.Lerp(startSize, targetSize, normalized);
                yield return null;
            }

            targetCamera.orthographicSize = targetSize;
            zoomCoroutine = null;
        }

        private void BindRuntimeData()
        {
            if (runtimeData == null) return;

            // Removing before adding keeps at most one subscription per handler, however many
            // times this runs.
            runtimeData.FollowRequested -= Follow;
            runtimeData.StopFollowRequested -= StopFollow;
            runtimeData.ShakeRequested -= Shake;
            runtimeData.ZoomRequested -= SetOrthographicSize;
            runtimeData.TeleportRequested -= Teleport;

            runtimeData.FollowRequested += Follow;
            runtimeData.StopFollowRequested += StopFollow;
            runtimeData.ShakeRequested += Shake;
            runtimeData.ZoomRequested += SetOrthographicSize;
            runtimeData.TeleportRequested += Teleport;
        }

        private void UnbindRuntimeData()
        {
            if (runtimeData == null) return;

            runtimeData.FollowRequested -= Follow;
            runtimeData.StopFollowRequested -= StopFollow;
            runtimeData.ShakeRequested -= Shake;
            runtimeData.ZoomRequested -= SetOrthographicSize;
            runtimeData.TeleportRequested -= Teleport;
        }
    }
}
