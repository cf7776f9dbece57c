// Stand-in for TextMesh Pro's TextMeshPro (3D text component): keeps its text.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshPro : MaskableGraphic
    {
        public string text { get; set; }
    }
}
