// Stand-in for Unity UI's CanvasScaler: the scaling settings the game adjusts.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
