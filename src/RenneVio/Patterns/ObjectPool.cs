/*
 * Reuses instances of one prefab under a shared root. The constructor creates initCnt objects up
 * front. Pop takes from an idle stack and records the object as in use; when the stack runs out,
 * Pop either grows it by capacity or returns null. Push and PushAll return in-use objects to the
 * idle stack, calling Release on IManagedObject instances and moving them back under the root.
 * Each object is created once, named with a running number and given PreInit at creation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenneVio.Patterns
{
    /// <summary>
    /// 프리팹 오브젝트 풀
    /// initCnt: 처음 만들어 둘 개수, capacity: 모자랄 때 늘리는 개수, forceToExpand: 모자랄 때 늘릴지 여부,
    /// isActive: 꺼낼 때 켜고 넣을 때 끄는지 여부 (false 면 항상 켜둔 채로 두고 숨기는 건 IManagedObject.Release 가 함)
    /// </summary>
    public class ObjectPool<T> where T : Component
    {
        private readonly T _prefab;
        private readonly string _name;
        private readonly Transform _root;
        private readonly int _capacity;
        private readonly bool _forceToExpand;
        private readonly bool _isActive;

        private readonly Stack<T> _idleStack = new Stack<T>();
        private readonly List<T> _usingList = new List<T>();
        private int _createdCnt;

        public ObjectPool(T prefab, string name, Transform root, int initCnt = 10, int capacity = 10,
            bool forceToExpand = true, bool isActive = true)
        {
            _prefab = prefab;
            _name = name;
            _root = root;
            // At least 1, so a forced expansion always adds an object before Pop reads the stack.
            _capacity = Mathf.Max(1, capacity);
            _forceToExpand = forceToExpand;
            _isActive = isActive;

            Expand(initCnt);
        }

        public T Pop()
        {
            if (_idleStack.Count == 0)
            {
                if (!_forceToExpand)
                {
                    Debug.LogWarning($"ObjectPool({_name}) is empty: {_createdCnt} objects in use");
                    // A pool that may not grow logs a warning and gives null, so callers of Pop
                    // must handle null.
                    return null;
                }

                Expand(_capacity);
            }

            var obj = _idleStack.Pop();
            if (_isActive)
            {
                obj.gameObject.SetActive(true);
            }

            _usingList.Add(obj);
            return obj;
        }

        public void Push(T obj)
        {
            // Null, foreign and already returned objects are ignored, because Remove only succeeds
            // for an object now in the in-use list.
            if (obj == null || !_usingList.Remove(obj))
            {
                return;
            }

            PushToIdle(obj, true);
        }

        /// <summary>
        /// 꺼낸 오브젝트를 모두 돌려놓음
        /// </summary>
        /// <param name="isResetParent">다른 부모로 옮겨진 오브젝트를 루트로 되돌릴지 여부</param>
        public void PushAll(bool isResetParent = true)
        {
            foreach (var obj in _usingList)
            {
                // Destroyed objects compare equal to null in Unity. They are dropped from tracking
                // instead of going back to idle.
                if (obj != null)
                {
                    PushToIdle(obj, isResetParent);
                }
            }

            // Cleared after the loop, because removing items inside the foreach would throw.
            _usingList.Clear();
        }

        private void PushToIdle(T obj, bool isResetParent)
        {
            if (obj is IManagedObject managedObject)
            {
                managedObject.Release();
            }

            if (isResetParent && obj.transform.parent != _root)
            {
                obj.transform.SetParent(_root, false);
            }

            if (_isActive)
            {
                obj.gameObject.SetActive(false);
            }

            _idleStack.Push(obj);
        }

        private void Expand(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var obj = Object.Instantiate(_prefab, _root);
                // _createdCnt only grows, so names stay unique, e.g. Piece_0, Piece_1 for a pool
                // named Piece.
                obj.gameObject.name = $"{_name}_{_createdCnt++}";

                if (obj is IManagedObject managedObject)
                {
                    managedObject.PreInit();
                }

                if (_isActive)
                {
                    obj.gameObject.SetActive(false);
                }

                _idleStack.Push(obj);
            }
        }
    }
}
