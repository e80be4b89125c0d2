// A stand-in for the Unity engine: objects, components, the hierarchy, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aMissing = !a;
            bool bMissing = !b;
            return aMissing || bMissing ? aMissing && bMissing : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                Engine.destroys.Add((obj, Engine.time + t));
            }
        }

        /// <summary>
        /// Copies the whole hierarchy, then its components' public fields, pointing references inside
        /// the hierarchy at their copies; Awake and OnEnable run last, when the copy is active.
        /// </summary>
        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = CopyTree(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.Attach(parent);
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            foreach (var pair in copies)
            {
                if (pair.Key is Component)
                {
                    for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                    {
                        // Only public instance fields holding value types, strings, engine objects
                        // or arrays of these are copied. Lists, serializable classes and private
                        // [SerializeField] fields keep their defaults in the copy, whereas Unity's
                        // Instantiate copies them too.
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        {
                            if (Copied(field.FieldType))
                            {
                                field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies));
                            }
                        }
                    }
                }
            }
            Engine.Refresh(copy);
            return copies[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            if (source.transform is RectTransform)
            {
                copy.transform = new RectTransform { gameObject = copy };
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                copies[component] = copy.Add(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                CopyTree(child.gameObject, copies).transform.Attach(copy.transform);
            }
            return copy;
        }

        static bool Copied(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsArray && Copied(type.GetElementType()));
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj && copies.TryGetValue(obj, out Object copy))
            {
                return copy;
            }
            if (value is Array array)
            {
                var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return newArray;
            }
            return value;
        }
    }
#pragma warning restore 660, 661

    public class GameObject : Object
    {
        internal bool active = true;
        /// <summary>
        /// The Transform is never added here, so GetComponent&lt;Transform&gt;() gives null in this
        /// stub. In Unity the Transform is a component and is returned.
        /// </summary>
        internal List<Component> components = new List<Component>();

        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// A RectTransform among the types takes the place of the plain Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            foreach (Type type in components.Where(type => type != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        public Component AddComponent(Type type)
        {
            Component component = Add(type);
            Engine.Refresh(this);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.Where(component => !component.destroyed).OfType<T>().ToArray();

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enabledNotified;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class HideInInspector : Attribute
    {
    }

    public class CreateAssetMenu : Attribute
    {
    }

    /// <summary>
    /// Position only: the world position is the parent's plus the local one; rotation is stored.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// Unity derives the world rotation, and the world position, through the rotation and scale
        /// of every parent.
        /// </summary>
        public Quaternion rotation { get; set; }
        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Attach(newParent);
            position = worldPosition;
            Engine.Refresh(gameObject);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only direct children's names are compared, so a path such as "a/b" finds nothing here.
        /// Unity's Transform.Find follows such paths.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(child => child.gameObject.name == name);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void Attach(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }
}
