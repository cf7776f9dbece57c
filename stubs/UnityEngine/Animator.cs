// Stand-in for Unity's Animator: plays the clips the scene gives it by state name, over player-loop time, firing clip events.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = Array.Empty<AnimationEvent>();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = Array.Empty<AnimationClip>();
    }

    public struct AnimatorStateInfo
    {
        public float length;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        private AnimationClip _clip;
        private AnimationEvent[] _pendingEvents = Array.Empty<AnimationEvent>();
        private float _time;

        // Unity's states are named after their clips here; an unknown state leaves nothing playing
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            _clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == stateName);
            _time = _clip != null ? normalizedTime * _clip.length : 0f;
            var start = _time;
            _pendingEvents = _clip?.events.Where(e => e.time >= start).OrderBy(e => e.time).ToArray() ?? Array.Empty<AnimationEvent>();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var length = _clip != null ? _clip.length : 0f;
            return new AnimatorStateInfo { length = length, normalizedTime = length > 0 ? _time / length : 0f };
        }

        internal override void OnEngineUpdate(float deltaTime)
        {
            if (_clip == null) return;
            _time += deltaTime;
            // each event fires once per play, when the clip time passes it
            var due = _pendingEvents.TakeWhile(e => e.time <= _time).ToArray();
            _pendingEvents = _pendingEvents.Skip(due.Length).ToArray();
            foreach (var e in due)
            {
                gameObject.SendMessageToComponents(e.functionName);
            }
        }
    }
}
