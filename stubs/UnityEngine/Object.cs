// A stand-in for the Unity engine, which these machines lack: the objects, components and
// transforms that the game's scripts use, written from what they call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, which overrides == so that a destroyed object compares equal to null, this
    /// stub keeps reference equality, so a destroyed object stays non-null.
    /// </summary>
    public class Object
    {
        public string name;

        public override string ToString() => name;

        /// <summary>
        /// Copies the whole hierarchy of a kept-inactive original, points the scripts' references
        /// into that hierarchy at their counterparts in the copy, and wakes the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original as GameObject ?? (original as Component).gameObject, map);
            foreach (MonoBehaviour script in map.Values.OfType<MonoBehaviour>())
            {
                for (System.Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(script) is Object target && map.TryGetValue(target, out Object counterpart))
                        {
                            field.SetValue(script, counterpart);
                        }
                    }
                }
            }
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // The copy is always activated here, while Unity's clone keeps the original's active
            // state, so in Unity an inactive original gives an inactive clone.
            copy.SetActive(true);
            return (T)map[original];
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component part in original.components.Skip(1))
            {
                var clone = (Component)part.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[part] = clone;
            }
            foreach (Transform child in original.transform.children)
            {
                copy.transform.Attach(Copy(child.gameObject, map).transform);
            }
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only GameObjects are accepted; a component throws an invalid cast here, whereas
            // Unity's Destroy also removes a single component.
            Engine.doomed.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.Remove((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag not defined in the project is
        /// set.
        /// </summary>
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        internal void Refresh()
        {
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray())
            {
                behaviour.Refresh();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            (component as Behaviour)?.Refresh();
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string ToString() => gameObject.name + " (" + GetType().Name + ")";
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, live;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                Refresh();
            }
        }

        /// <summary>
        /// Calls Awake once the object is first active, then OnEnable or OnDisable as the script
        /// starts or stops running.
        /// </summary>
        internal void Refresh()
        {
            if (gameObject.activeInHierarchy && !awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (live != (isEnabled && gameObject.activeInHierarchy))
            {
                live = !live;
                Call(live ? "OnEnable" : "OnDisable");
            }
        }

        internal void Call(string method, params object[] args)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// No scale or parent rotation: a child's position is its parent's plus its localPosition.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion rotation;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = null;
            newParent?.Attach(this);
            position = world;
        }

        internal void Attach(Transform child)
        {
            child.parent = this;
            children.Add(child);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>
    /// A circle of radius 0.5 around its object's position.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    public class SerializeField : System.Attribute
    {
    }
}
