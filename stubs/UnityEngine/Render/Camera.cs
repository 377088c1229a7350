// Unity engine stand-in: Camera and CameraClearFlags, data only: settings and projection math; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>
    /// A camera's settings. The projection methods use the camera's position and rotation, its
    /// field of view (or orthographic size), its rect and the Screen size, looking along its local
    /// +z as in Unity; screen y runs upwards from the bottom.
    /// </summary>
    public class Camera : Behaviour
    {
        private float fixedAspect = -1f;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Color backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 100f;

        /// <summary>The part of the screen drawn into, 0 to 1.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main {
            get {
                foreach (Camera c in Enabled()) {
                    if (c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras { get { return Enabled().ToArray(); } }

        /// <summary>rect in pixels of the Screen, clipped to it.</summary>
        public Rect pixelRect {
            get {
                float xMin = Mathf.Clamp01(rect.x), yMin = Mathf.Clamp01(rect.y);
                float xMax = Mathf.Clamp01(rect.x + rect.width), yMax = Mathf.Clamp01(rect.y + rect.height);
                return new Rect(xMin * Screen.width, yMin * Screen.height,
                    Mathf.Max(0f, xMax - xMin) * Screen.width, Mathf.Max(0f, yMax - yMin) * Screen.height);
            }
            set {
                rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
            }
        }

        /// <summary>Width / height of pixelRect unless set.</summary>
        public float aspect {
            get {
                if (fixedAspect > 0f) return fixedAspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { fixedAspect = value; }
        }

        /// <summary>Viewport (0..1 over rect) x and y, and z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt(local.z);
            float halfW = halfH * aspect;
            float nx = halfW != 0f ? local.x / halfW : 0f;
            float ny = halfH != 0f ? local.y / halfH : 0f;
            return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, local.z);
        }

        /// <summary>The world point at viewport x, y and z world units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float halfH = HalfHeightAt(position.z);
            float halfW = halfH * aspect;
            var local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f,
                p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        /// <summary>Half the view's height at distance z in front of the camera.</summary>
        private float HalfHeightAt(float z) {
            if (orthographic) return orthographicSize;
            return z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        private static List<Camera> Enabled() {
            var list = new List<Camera>();
            foreach (GameObject go in Scene.Objects.ToArray()) {
                if (go.isDestroyed || !go.active || go.IsPrefab) continue;
                foreach (Component c in go.components) {
                    Camera cam = c as Camera;
                    if (cam != null && !cam.isDestroyed && cam.enabled) list.Add(cam);
                }
            }
            return list;
        }
    }
}
