// Stand-in for Unity's Canvas and CanvasGroup: state holders, nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        private static Material _defaultMaterial;

        public static Material GetDefaultCanvasMaterial()
        {
            return _defaultMaterial ?? (_defaultMaterial = new Material { name = "Default UI Material" });
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
