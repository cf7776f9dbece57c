// Stand-in for Unity's ParticleSystem: no particles, only the playing state and a log of what was played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // names of the GameObjects whose systems were played, for the host to print
        public static readonly List<string> PlayedLog = new List<string>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!gameObject.activeInHierarchy) return;
            isPlaying = true;
            PlayedLog.Add(gameObject.name);
        }

        public void Stop() { isPlaying = false; }

        public void Clear() { }
    }
}
