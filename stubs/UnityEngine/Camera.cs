// Stand-in for UnityEngine.Camera: an orthographic camera filling the whole Screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? aspectOverride;

        public float orthographicSize { get; set; } = 5f;
        public float aspect
        {
            get { return aspectOverride ?? (float)Screen.width / Screen.height; }
            set { aspectOverride = value; }
        }

        // The first active, enabled camera tagged "MainCamera", or null.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Host.AllComponents<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Screen pixels (origin bottom left); z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3((local.x / w + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        // Starts on the camera plane and looks along the camera's forward axis.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), transform.rotation * Vector3.forward);
        }
    }
}
