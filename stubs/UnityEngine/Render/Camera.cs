// Stand-in for UnityEngine.Camera (Unity 4): a perspective projection from the camera transform, Unity's bottom-left screen origin.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        internal float nearClipPlane = 0.3f;
        /// <summary>
        /// This is always the screen ratio here, whereas Unity's aspect follows the camera's
        /// viewport rect and can be set.
        /// </summary>
        internal float aspect => Screen.width / (float)Screen.height;
        internal int pixelWidth => Screen.width;
        internal int pixelHeight => Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera") return c;
                return null;
            }
        }

        float halfHeight(float z) => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float t = halfHeight(v.z);
            return new Vector3((v.x / (t * aspect) + 1) * 0.5f * pixelWidth, (v.y / t + 1) * 0.5f * pixelHeight, v.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float t = halfHeight(s.z);
            var v = new Vector3((s.x / pixelWidth * 2 - 1) * t * aspect, (s.y / pixelHeight * 2 - 1) * t, s.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(o, (o - transform.position).normalized);
        }
    }
}
