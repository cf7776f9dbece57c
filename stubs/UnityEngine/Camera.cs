// Stand-in for Unity's Camera: an orthographic camera looking down -z; its position is the view centre.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // the first enabled camera on an active GameObject
        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled) return cam;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var camPos = transform.position;
            var unitsPerPixel = orthographicSize / (Screen.height * 0.5f);
            return new Vector3(camPos.x + (position.x - Screen.width * 0.5f) * unitsPerPixel,
                camPos.y + (position.y - Screen.height * 0.5f) * unitsPerPixel, position.z + camPos.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }
}
