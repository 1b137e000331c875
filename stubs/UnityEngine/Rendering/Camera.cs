// Stand-in for Unity's Camera: Camera.main, perspective/orthographic projection for screen points and rays; Render draws nothing.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        float fov = 60;
        public bool orthographic;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;

        public float fieldOfView { get => fov; set => fov = Mathf.Clamp(value, 1e-5f, 179f); }

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.CompareTag("MainCamera")) return c;
                    // When no usable camera carries the MainCamera tag, this stub returns the
                    // first enabled camera on an active object, while Unity's Camera.main returns
                    // null.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // Half the view's width and height at distance d.
        Vector3 ViewExtent(float d)
        {
            float hh = orthographic ? orthographicSize : (float)Math.Tan(fov * Mathf.Deg2Rad / 2) * d;
            return new Vector3(hh * ((float)Screen.width / Screen.height), hh, d);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var e = ViewExtent(l.z);
            return new Vector3((l.x / e.x + 1) / 2 * Screen.width, (l.y / e.y + 1) / 2 * Screen.height, l.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            var e = ViewExtent(nearClipPlane);
            var near = transform.position + transform.rotation * new Vector3((s.x / Screen.width * 2 - 1) * e.x, (s.y / Screen.height * 2 - 1) * e.y, nearClipPlane);
            return new Ray(near, orthographic ? transform.rotation * Vector3.forward : near - transform.position);
        }

        public void Render() { }
    }
}
