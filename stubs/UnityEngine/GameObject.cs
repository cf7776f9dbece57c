// Stand-in for Unity's GameObject: components, active state, Find; lifecycle messages go through EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroy;
        internal bool _isAsset;
        Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components) : this(name, components, true) { }

        internal GameObject(string name, Type[] components, bool register)
        {
            _name = name;
            bool rect = components.Contains(typeof(RectTransform));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            foreach (var t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponentRaw(t);
            if (register) EngineHost.Register(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && !_isAsset && _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any tag is accepted here, unlike Unity, which throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) EngineHost.OnActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(_transform is RectTransform))
            {
                var rt = new RectTransform();
                rt._gameObject = this;
                rt.CopyFrom(_transform);
                _components[_components.IndexOf(_transform)] = rt;
                _transform = rt;
                return rt;
            }
            var c = AddComponentRaw(type);
            EngineHost.OnComponentAdded(c);
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)SerializationRules.CreateInstance(type);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go._components.OfType<T>());
            foreach (var child in go._transform._children)
                Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Every parent is searched whether it is active or not, unlike Unity, whose
        /// GetComponentInParent skips components on inactive objects by default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>Finds an active GameObject by name ("a/b" walks down from a root).</summary>
        public static GameObject Find(string name)
        {
            // Only an exact whole-name match is found, so "a/b" finds only an object literally
            // named "a/b", unlike Unity, which treats a slash as a path down the hierarchy.
            return EngineHost.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g._name == name);
        }

        /// <summary>Calls a parameterless method of that name on every MonoBehaviour of this object (animation events).</summary>
        internal void SendMessageToComponents(string methodName)
        {
            foreach (var mb in _components.OfType<MonoBehaviour>().ToArray())
                EngineHost.InvokeMethod(mb, methodName);
        }
    }
}
