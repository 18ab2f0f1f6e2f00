// Stand-in for the Unity engine's objects and their life: Object, GameObject, Component,
// MonoBehaviour, Instantiate and Destroy, coroutines and their yield instructions, and the
// attributes the scripts carry. Not the engine: the frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects here are plain managed lists: a GameObject holds its components with its
    /// Transform first, and Instantiate copies a tree by reflection, pointing references inside it
    /// at the copies. Unlike Unity, which copies only serialized fields, the copy takes every
    /// instance field, private or not.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        /// <summary>Copies the object, its children and its components with their field values;
        /// references inside the copy point into the copy. A parent keeps the local position.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            var copies = new Dictionary<object, object>();
            var copy = CopyTree(original, copies);
            foreach (var pair in copies)
                if (pair.Key is Component)
                    for (var type = pair.Key.GetType(); type != typeof(object); type = type.BaseType)
                        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            copy.transform.parent = parent;
            foreach (var component in copies.Values.OfType<Component>())
                Engine.Added(component);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original);
            copies[original] = copy;
            Engine.objects.Add(copy);
            foreach (var component in original.components)
            {
                var clone = (Component)FormatterServices.GetUninitializedObject(component.GetType());
                copies[component] = clone;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children)
                CopyTree(child.gameObject, copies);
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> copies)
        {
            if (value == null) return value;
            if (copies.TryGetValue(value, out var copy)) return copy;
            if (value is Array array)
            {
                var list = (Array)array.Clone();
                for (int i = 0; i < list.Length; i++) list.SetValue(Remap(array.GetValue(i), copies), i);
                return list;
            }
            if (value is IList items && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in items) list.Add(Remap(item, copies));
                return list;
            }
            return value;
        }

        /// <summary>Destroys the object, with its children, coroutines and tweens, at the end of
        /// the frame, or after <paramref name="t"/> seconds. A texture or a sprite holds only
        /// managed memory here, which the collector frees.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            // Only a GameObject is destroyed here. Unity also destroys a component or an asset
            // such as a texture when one is passed to Destroy.
            if (obj is GameObject gameObject) Engine.Destroy(gameObject, t);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool destroyed;
        /// <summary>A prefab: kept out of the running scene, copied by Instantiate.</summary>
        internal readonly bool asset;

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>A RectTransform among the types makes it a UI object.</summary>
        public GameObject(string name, params Type[] types) : this(name, false, types) { }

        public GameObject(string name, bool asset, params Type[] types)
        {
            this.name = name;
            this.asset = asset;
            AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
            if (!asset) Engine.objects.Add(this);
        }

        internal GameObject(GameObject original)
        {
            // The copy keeps the original's name, unlike Unity, which appends (Clone).
            name = original.name;
            active = original.active;
        }

        /// <summary>
        /// Only the flag changes here. Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.Added(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeTime;
        internal int frame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}
