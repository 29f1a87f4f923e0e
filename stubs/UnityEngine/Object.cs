// Stand-in for UnityEngine.Object, GameObject and Component: Unity's null rule for destroyed
// objects, Instantiate as a deep copy of a hierarchy (references inside the copy point at the
// copies), and Destroy deferred to the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && IsNull(this)); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Unity puts the full type name in the brackets, as in "Cube (UnityEngine.GameObject)";
        /// this stub uses the short name and gives "Cube (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// Empty in this stub, so the call has no effect; Unity keeps the target alive across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pendingDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go, out _);
            var component = (Component)(Object)original;
            Cloner.Clone(component.gameObject, out var map);
            return (T)map[component];
        }

        /// <summary>The live components of the type on active objects, in the order they were made.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return Live(type).ToArray();
        }

        /// <summary>The first live component of the type on an active object, as Unity finds it.</summary>
        public static Object FindObjectOfType(Type type)
        {
            return Live(type).FirstOrDefault();
        }

        static IEnumerable<Object> Live(Type type)
        {
            foreach (var go in Engine.objects)
                if (!go.isAsset && !go.destroyed && go.activeInHierarchy)
                {
                    var c = go.GetComponent(type);
                    if (c != null) yield return c;
                }
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

    }

    public class GameObject : Object
    {
        internal bool activeSelf_ = true;
        internal bool isAsset;
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag is set that is not defined in its
        /// tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponentInternal(new Transform());
            Engine.objects.Add(this);
        }

        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentInternal)
                    if (!t.gameObject.activeSelf_) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            Engine.UpdateActivation(this);
        }

        internal Component AddComponentInternal(Component c)
        {
            c.gameObject_ = this;
            components.Add(c);
            if (c is Transform t) t.owner = this;
            if (c is MonoBehaviour mb && Engine.Ticks(mb.GetType())) Engine.behaviours.Add(mb);
            return c;
        }

        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform).IsAssignableFrom(type) || type.FullName.StartsWith("UnityEngine.UI.")) EnsureRectTransform();
            if (type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            AddComponentInternal(c);
            c.OnAdded();
            Engine.UpdateActivation(this);
            return c;
        }

        void EnsureRectTransform()
        {
            if (transform is RectTransform) return;
            Transform old = transform;
            var rt = new RectTransform { owner = this, gameObject_ = this, parentInternal = old.parentInternal, localPosition_ = old.localPosition_, localRotation_ = old.localRotation_, localScale_ = old.localScale_ };
            rt.children.AddRange(old.children);
            foreach (var child in old.children) child.parentInternal = rt;
            if (old.parentInternal != null) old.parentInternal.children[old.parentInternal.children.IndexOf(old)] = rt;
            components[0] = rt;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components)
                if (c is T tc && !c.destroyed) list.Add(tc);
            foreach (var child in t.children) Collect(child, list, includeInactive);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;
        public GameObject gameObject { get { return gameObject_; } }
        public Transform transform { get { return gameObject_.transform; } }
        public override string name { get { return gameObject_ != null ? gameObject_.name : base.name; } set { if (gameObject_ != null) gameObject_.name = value; } }
        public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }
        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }
        internal virtual void OnAdded() { }
        /// <summary>Copies the engine-side state a stand-in component keeps outside plain fields.</summary>
        internal virtual void CopyEngineState(Component src, Dictionary<Object, Object> map) { }
    }

    /// <summary>Deep copy of a hierarchy, as Unity's Instantiate does with serialized fields.</summary>
    static class Cloner
    {
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        public static GameObject Clone(GameObject original, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(original, null, map, pairs);
            copy.name = original.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            Engine.UpdateActivation(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.components.Clear();
            go.activeSelf_ = src.activeSelf_;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            foreach (var c in src.components)
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddComponentInternal(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            Transform t = go.transform, st = src.transform;
            t.localPosition_ = st.localPosition_;
            t.localRotation_ = st.localRotation_;
            t.localScale_ = st.localScale_;
            t.eulerHint = st.eulerHint;
            if (parent != null) { t.parentInternal = parent; parent.children.Add(t); }
            foreach (var child in st.children) CopyTree(child.gameObject, t, map, pairs);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type type = src.GetType(); type != null && !engineBases.Contains(type); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied, private ones included, except readonly
                    // fields and delegates. Unity's Instantiate carries over only serialized
                    // fields, so a private field without SerializeField is not copied in Unity but
                    // is copied here.
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
            dst.CopyEngineState(src, map);
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            // Only generic lists get a new instance. Arrays and instances of serializable classes
            // come back as the same reference, so the original and the copy share them; Unity
            // gives the copy its own arrays and serializable objects.
            if (value is IList list && value.GetType().IsGenericType && !(value is Array))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

}
