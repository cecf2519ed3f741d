// Stand-in for Unity's UnityEngine.Camera (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>An orthographic camera looking along its forward axis; maps screen pixels to world points.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;

        /// <summary>Width over height of the screen.</summary>
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        /// <summary>Screen point (pixels; z = distance along the view) to world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float vx = Screen.width == 0 ? 0 : p.x / Screen.width, vy = Screen.height == 0 ? 0 : p.y / Screen.height;
            Vector3 local = new Vector3((vx * 2f - 1f) * orthographicSize * aspect, (vy * 2f - 1f) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>World point to screen point (pixels; z = distance along the view).</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float vx = (local.x / (orthographicSize * aspect) + 1f) * 0.5f, vy = (local.y / orthographicSize + 1f) * 0.5f;
            return new Vector3(vx * Screen.width, vy * Screen.height, local.z);
        }

        /// <summary>Ray from the camera plane through the screen point, along the view direction.</summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
    }
}
