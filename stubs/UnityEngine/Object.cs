// Stand-in for Unity's engine, which no registry serves: scene objects, their components and their
// hierarchy, with only the members that the game's scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        /// <summary>
        /// False for null and for destroyed objects, as in Unity.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return o is not null && !o.destroyed;
        }

        /// <summary>
        /// Deferred to the end of the frame, as in Unity.
        /// </summary>
        public static void Destroy(Object o)
        {
            PlayerLoop.pendingDestroys.Add(o);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = ((GameObject)original).Copy(null);
            copy.transform.position = position;
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (original as GameObject).Copy(parent) as T;
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        /// <summary>
        /// The array is of the element type, so that callers can cast it to that type's array.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            Component[] found = PlayerLoop.scene.SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
            Object[] typed = (Object[])Array.CreateInstance(type, found.Length);
            found.CopyTo(typed, 0);
            return typed;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>
        /// The new object is in the scene. A RectTransform among the types becomes its transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            PlayerLoop.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return Attach((Component)Activator.CreateInstance(type));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Calls the method of that name, whatever its access, on each component that has one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                PlayerLoop.Call(component, methodName);
            }
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// A deep copy in the scene: its components with their field values, and its children.
        /// </summary>
        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.components.Clear();
            foreach (Component component in components)
            {
                copy.Attach(component.Clone());
            }
            copy.transform.SetParent(parent);
            foreach (Transform child in transform)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        internal void LeaveScene()
        {
            PlayerLoop.scene.Remove(this);
            foreach (Transform child in transform)
            {
                child.gameObject.LeaveScene();
            }
        }

        internal void DestroyNow()
        {
            destroyed = true;
            PlayerLoop.scene.Remove(this);
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            components.ForEach(component => component.destroyed = true);
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }

        internal void DestroyNow()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Positions are world positions; a parent's position does not move its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public void SetParent(Transform parent)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }

        /// <summary>
        /// A direct child of that name.
        /// </summary>
        public Transform Find(string childName)
        {
            return children.FirstOrDefault(child => child.gameObject.name == childName);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        internal override Component Clone()
        {
            Transform copy = (Transform)base.Clone();
            copy.children = new List<Transform>();
            copy._parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
