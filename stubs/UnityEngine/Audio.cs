// Stand-in for Unity's audio: clips without sound data and sources that keep their state and log what they play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }

        public float length => 0f;
    }

    public class AudioSource : Behaviour
    {
        // what every source was asked to do, e.g. "play Main", "oneshot BlockGrab", for the host to print
        public static readonly List<string> PlayedLog = new List<string>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        private bool _paused;

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            _paused = false;
            PlayedLog.Add("play " + clip?.name);
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            _paused = true;
            PlayedLog.Add("pause " + clip?.name);
        }

        public void UnPause()
        {
            if (!_paused) return;
            isPlaying = true;
            _paused = false;
            PlayedLog.Add("unpause " + clip?.name);
        }

        public void Stop()
        {
            if (isPlaying || _paused) PlayedLog.Add("stop " + clip?.name);
            isPlaying = false;
            _paused = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null) return;
            PlayedLog.Add("oneshot " + oneShot.name);
        }
    }
}
