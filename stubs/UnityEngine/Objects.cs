// Stand-in for the Unity engine's object model (UnityEngine.CoreModule): objects, game objects,
// components, transforms, behaviours and their messages, as the project's scripts rely on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        // Objects of an earlier scene (before Engine.Reset) count as destroyed.
        internal readonly int generation = Engine.Generation;
        internal bool destroyed;
        string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        internal bool Alive { get { return !destroyed && generation == Engine.Generation; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.Alive; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Unity's text gives the full type name with its namespace, such as
        /// UnityEngine.GameObject. This gives the short name only.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// Destruction is immediate here and t is ignored. Unity destroys at the end of the current
        /// frame, or after t seconds when t is given.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!obj) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.gameObject.Remove(c);
            obj.destroyed = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject go = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = go.Clone(parent);
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        /// <summary>
        /// Only components are searched, so a GameObject or ScriptableObject type yields an empty
        /// array here. Unity also returns loaded objects of those types.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in Engine.GameObjects)
                foreach (Component c in g.components)
                    if (c is T t && c.Alive && g.activeInHierarchy) found.Add(t);
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here. Unity also sends Awake and OnEnable to the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new RectTransform { gameObject = this });
            Engine.GameObjects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return _activeSelf && Alive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (activeInHierarchy != was) HierarchyActivated(activeInHierarchy);
        }

        void HierarchyActivated(bool active)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                if (active) Engine.Activate(b); else if (b.enabled && b.awoken) Engine.Send(b, "OnDisable");
            foreach (Transform child in transform.children.ToList())
                if (child.gameObject._activeSelf) child.gameObject.HierarchyActivated(active);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour b && activeInHierarchy) Engine.Activate(b);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        /// <summary>
        /// The name is matched whole here. Unity treats a name containing '/' as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.GameObjects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        }

        internal void Remove(Component c)
        {
            components.Remove(c);
            if (c is MonoBehaviour b) Engine.Send(b, "OnDestroy");
            c.destroyed = true;
        }

        internal void DestroyAll()
        {
            foreach (Transform child in transform.children.ToList()) Destroy(child.gameObject);
            transform.SetParent(null, false);
            foreach (Component c in components.Skip(1).ToList()) Remove(c);
            Engine.GameObjects.Remove(this);
        }

        internal GameObject Clone(Transform parent)
        {
            // Each child is cloned through this method too, so descendants also get the (Clone)
            // suffix here. Unity adds it to the root copy only.
            var copy = new GameObject(name + "(Clone)") { tag = tag, _activeSelf = _activeSelf };
            copy.transform.CopyFrom(transform);
            copy.transform.SetParent(parent, false);
            foreach (Component c in components.Skip(1))
            {
                // MemberwiseClone is shallow, so lists and references into the original hierarchy
                // stay shared. Unity copies serialized fields and remaps references inside the
                // copied hierarchy to the copies.
                var clone = c.MemberwiseCopy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is MonoBehaviour b) { b.awoken = b.started = false; if (copy.activeInHierarchy) Engine.Activate(b); }
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        internal Component MemberwiseCopy() { return (Component)MemberwiseClone(); }
    }

    /// <summary>Position and rotation relative to the parent (scale stays 1).</summary>
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (_parent != null) _parent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
        }
    }

    /// <summary>Every object's transform: anchors and size inside its parent.</summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// The anchors are only stored, and rect uses sizeDelta alone. In Unity, anchors set apart
        /// also add that fraction of the parent's size.
        /// </summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>Centred on the pivot, in the middle.</summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            var r = (RectTransform)other;
            anchorMin = r.anchorMin; anchorMax = r.anchorMax; sizeDelta = r.sizeDelta;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy)
                    if (value) Engine.Activate(b); else Engine.Send(b, "OnDisable");
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName; }
}
