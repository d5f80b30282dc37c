// Stand-in for the Unity engine: the object and component model (objects, components, behaviours,
// attributes), written from what src/ and example/ call. Host runs the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public override string ToString() => $"{name} ({GetType().FullName})";

        internal Object shallowCopy() => (Object)MemberwiseClone();

        // A prefab gives a fresh copy in the scene: own objects, own components, own events.
        public static Object Instantiate(Object original)
        {
            if (original is GameObject prefab)
            {
                var map = new Dictionary<Object, Object>();
                // The root copy keeps the prefab's name, unlike Unity, which appends "(Clone)" to
                // an instantiated object's name.
                GameObject copy = prefab.copyTree(map);
                foreach (Object made in map.Values)
                    if (made is Component component) relink(component, map);
                Host.register(copy);
                return copy;
            }
            // Any other object is copied field by field here with its references shared; Unity
            // instead clones the whole GameObject a component sits on and returns the copy's
            // component.
            Object plain = original.shallowCopy();
            plain.destroyed = false;
            return plain;
        }

        // Points a copied component's references at the copies, and gives it its own events.
        private static void relink(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object o && map.TryGetValue(o, out Object copy)) field.SetValue(component, copy);
                    else if (value is UnityEventBase e) field.SetValue(component, e.copy());
                }
            }
        }

        // Destroyed at the end of the frame.
        public static void Destroy(Object obj) => Host.destroyLater(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        private bool active = true;

        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        private GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            attach(transform);
            if (inScene) Host.register(this);
        }

        internal void attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (inScene) Host.components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            if (component is RectTransform rect)
            {
                // A RectTransform takes the place of the plain Transform.
                rect.takeOver(transform);
                components.Remove(transform);
                Host.components.Remove(transform);
                transform = rect;
            }
            attach(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable to the
        /// object's behaviours when the change alters its active state.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
                Host.call(behaviour, methodName, value == null ? new object[0] : new[] { value });
        }

        // Active objects of the loaded scene.
        public static GameObject Find(string name) =>
            Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        internal GameObject copyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, false) { layer = layer, tag = tag, active = active };
            copy.components.Clear();
            map[this] = copy;
            foreach (Component component in components)
            {
                var made = (Component)component.shallowCopy();
                made.gameObject = copy;
                copy.components.Add(made);
                map[component] = made;
                if (component == transform) copy.transform = (Transform)made;
            }
            copy.transform.detach();
            foreach (Transform child in transform.children)
                child.gameObject.copyTree(map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here; in Unity, switching enabled on a MonoBehaviour sends it OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    // Start, Update, FixedUpdate and the contact messages are found by name, whatever their access.
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs to the first yield at once.
        public void StartCoroutine(IEnumerator routine) => Host.startCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Host.stopCoroutine(routine);
    }

    public class WaitForEndOfFrame { }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped in this stub, while Unity keeps them in the attribute's min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
