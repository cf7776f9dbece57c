/*
 * Three render modes: Billboard, StreachedBillboard and Mesh.
 */
using UnityEngine;

namespace UiParticles
{
    public enum UiParticleRenderMode
    {
        Billboard,
        StreachedBillboard,
        Mesh
    }
}
