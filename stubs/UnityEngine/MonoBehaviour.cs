// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions; the player loop in EngineHost drives them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.AddCoroutine(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine._done = true;
        }

        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, null);
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitFor;
        internal float _resumeTime;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal bool IsWaitingEndOfFrame => _waitFor is WaitForEndOfFrame;

        /// <summary>Is the current wait over (checked once a frame after Update)?</summary>
        internal bool CanResume()
        {
            switch (_waitFor)
            {
                case WaitForSeconds _: return Time.time >= _resumeTime;
                case Coroutine c: return c._done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!_done)
            {
                if (!_owner || !_owner.gameObject.activeInHierarchy) { _done = true; return; }
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) _done = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitFor = current;
                if (current is WaitForSeconds w) _resumeTime = Time.time + w._seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _allowSceneActivation = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get => _allowSceneActivation; set => _allowSceneActivation = value; }
    }
}
