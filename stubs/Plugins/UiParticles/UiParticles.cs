// Stand-in for the UiParticles plug-in's UiParticles component (particles drawn as UI): a graphic keeping its material; nothing is drawn.
using UnityEngine.UI;

namespace UiParticles
{
    public class UiParticles : MaskableGraphic
    {
    }
}
