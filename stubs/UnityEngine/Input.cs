// Stand-in for the Unity engine: Input (mouse and touches set by the host each frame), Physics
// (a ray hits only the object the host says the pointer is on), RaycastHit and the colliders.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Input reports only the mouse and touch state the host last passed to Set, cleared by
    /// Release; Physics casts ignore geometry and hit only the enabled collider of an active
    /// Engine.pointerTarget on a masked layer.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool mouseDown, mouseHeld, mouseUp;
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 reads as pressed here, unlike Unity, which also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool anyKey => mouseHeld;
        public static bool anyKeyDown => mouseDown;

        internal static void Set(Vector3 mousePos, bool down, bool held, bool up, Touch[] touches)
        {
            mouse = mousePos; mouseDown = down; mouseHeld = held; mouseUp = up;
            touchList = touches ?? new Touch[0];
        }
        internal static void Release() { mouseDown = mouseHeld = mouseUp = false; touchList = new Touch[0]; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool Raycast(Ray ray) => Raycast(ray, out _, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var target = Engine.pointerTarget;
            if (Object.IsNull(target) || !target.activeInHierarchy || (layerMask & (1 << target.layer)) == 0) return false;
            var col = target.GetComponent<Collider>();
            if (col == null || !col.enabled) return false;
            hitInfo.collider = col;
            // Unlike Unity, the ray is never traced: the point is the collider's transform
            // position and the normal just the reversed ray direction.
            hitInfo.point = col.transform.position;
            hitInfo.normal = -ray.direction;
            hitInfo.distance = Vector3.Distance(ray.origin, hitInfo.point);
            return hitInfo.distance <= maxDistance;
        }
        public static RaycastHit[] RaycastAll(Ray ray) => Raycast(ray, out var hit) ? new[] { hit } : new RaycastHit[0];
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }
    public class BoxCollider : Collider { public Vector3 center; public Vector3 size = Vector3.one; }
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; }
    public class Rigidbody : Component { public bool isKinematic; public bool useGravity = true; }
}
