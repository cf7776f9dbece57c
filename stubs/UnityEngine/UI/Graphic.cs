// Stand-in for Unity UI's Graphic, MaskableGraphic and VertexHelper: colour/material state and the mesh a graphic describes; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        private Material _material;

        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual Material material { get => _material ?? Canvas.GetDefaultCanvasMaterial(); set => _material = value; }

        /// <summary>
        /// Only clears the mesh, whereas Unity's Graphic fills it with one quad covering its rect
        /// in its colour.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class VertexHelper
    {
        private readonly List<Vector3> _positions = new List<Vector3>();
        private readonly List<Color32> _colors = new List<Color32>();
        private readonly List<Vector2> _uvs = new List<Vector2>();
        private readonly List<int> _indices = new List<int>();


        public void Clear()
        {
            _positions.Clear(); _colors.Clear(); _uvs.Clear(); _indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            _positions.Add(position); _colors.Add(color); _uvs.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0); _indices.Add(idx1); _indices.Add(idx2);
        }
    }
}
