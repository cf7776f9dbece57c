// Stand-in for Unity's Object: identity with Unity's null semantics, Destroy, Instantiate (hierarchy clone with references remapped), Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal string _name = "";
        [NonSerialized] internal string _resourcePath;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj) => Destroy(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj) EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject).IsAssignableFrom(typeof(T)))
                return EngineHost.LiveGameObjects().Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return EngineHost.LiveGameObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g._components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
                return (T)(Object)Cloner.CloneScriptable(so);

            var srcGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Cloner.CloneHierarchy(srcGo, map);
            clone._name = srcGo._name + "(Clone)";
            if (parent != null)
            {
                var pos = srcGo.transform.position;
                clone.transform.SetParent(parent, false);
                if (worldPositionStays) clone.transform.position = pos;
            }
            EngineHost.Register(clone);
            return (T)map[original];
        }
    }
}
