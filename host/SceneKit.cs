// The host that plays Unity's part: the small kit the scene builders use (objects, the plain serialized fields, clips).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace PiecePuzzle.Host
{
    public static class SceneKit
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A GameObject under the parent; UI kinds get a RectTransform.</summary>
        public static GameObject Go(string name, Transform parent, params Type[] components)
        {
            var ui = parent == null || parent is RectTransform || components.Any(IsUi);
            // components through AddComponent, so that they wake when the scene has been built
            var go = new GameObject(name, ui ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in components)
                if (t != typeof(RectTransform) && go.GetComponent(t) == null) go.AddComponent(t);
            return go;
        }

        /// <summary>The control (a button) that calls a handler, where the scene puts it apart from the handler's object.</summary>
        public static readonly Dictionary<(UnityEngine.Object, string), GameObject> Controls = new Dictionary<(UnityEngine.Object, string), GameObject>();

        public static T Control<T>(T control, Component target, string handler) where T : Component
        {
            Controls[(target, handler)] = control.gameObject;
            return control;
        }

        public static T Make<T>(string name, Transform parent, params Type[] more) where T : Component
            => Go(name, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();

        public static GameObject Prefab(GameObject go)
        {
            FillAll(go);
            return EngineHost.MakePrefab(go);
        }

        public static T Prefab<T>(T c) where T : Component => Prefab(c.gameObject).GetComponent<T>();

        static bool IsUi(Type t) => typeof(Graphic).IsAssignableFrom(t) || t.Namespace == "UnityEngine.UI" || t == typeof(CanvasGroup)
            || t.FullName == "UiParticles.UiParticles";

        // plain = an engine or plug-in component (or a GameObject) that a scene file would hold as a child; game types are set by hand
        static bool IsPlain(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
            && (t.Assembly != typeof(MainScene).Assembly || typeof(Graphic).IsAssignableFrom(t));

        /// <summary>Every null serialized field of a plain kind: the component on the same object, else a child named after the field.</summary>
        public static void Fill(Component c)
        {
            for (var type = c.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                foreach (var f in type.GetFields(Fields))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))
                        || !IsPlain(f.FieldType) || f.GetValue(c) is UnityEngine.Object o && o) continue;
                    var bare = f.FieldType == typeof(GameObject) || typeof(Transform).IsAssignableFrom(f.FieldType);
                    object value = bare || f.FieldType == typeof(CanvasGroup) ? null : c.GetComponent(f.FieldType);
                    if (value == null)
                    {
                        var child = Go(f.Name.TrimStart('_'), c.transform, bare && f.FieldType != typeof(RectTransform) ? Type.EmptyTypes : new[] { f.FieldType });
                        value = f.FieldType == typeof(GameObject) ? child : (object)child.GetComponent(f.FieldType);
                    }
                    f.SetValue(c, value);
                }
        }

        /// <summary>Fill for every game component of a hierarchy.</summary>
        public static void FillAll(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.GetType().Assembly == typeof(MainScene).Assembly))
                Fill(c);
        }

        /// <summary>Sets a field (public or private, of the type or a base) by name.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(field, Fields);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>An Animator with clips: ("In", 0.5f, "0.2:OnStartedParticle", ...).</summary>
        public static Animator Clips(GameObject go, params (string name, float length, string[] events)[] clips)
        {
            var animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = clips.Select(c => new AnimationClip
                {
                    name = c.name, length = c.length,
                    events = c.events.Select(e => e.Split(':')).Select(p => new AnimationEvent { time = float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture), functionName = p[1] }).ToArray()
                }).ToArray()
            };
            return animator;
        }

        public static (string, float, string[]) Clip(string name, float length, params string[] events) => (name, length, events);
    }
}
