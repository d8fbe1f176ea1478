// Stand-in for the Unity engine: objects, game objects, their hierarchy and their components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>False for null and for destroyed objects.</summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// Destroys at once: a component leaves its game object; a game object goes with its
        /// components and children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unity delays the actual destruction until after the current Update loop; here the
            // object is gone before Destroy returns.
            if (obj)
            {
                obj.Teardown();
            }
        }

        internal virtual void Teardown()
        {
            destroyed = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }

        public Type type { get; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly List<GameObject> children = new List<GameObject>();
        internal GameObject parentObject;
        bool _activeSelf = true;

        /// <summary>Creates an active root object with a plain Transform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Host.roots.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        internal bool activeInHierarchy
        {
            get { return _activeSelf && (parentObject == null || parentObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            Host.ActiveChanged(this, wasActive);
        }

        /// <summary>
        /// Finds an active object by name or by the end of its hierarchy path ("Parent/Child");
        /// a leading '/' makes the path start at a root.
        /// </summary>
        public static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] names = (rooted ? path.Substring(1) : path).Split('/');
            foreach (GameObject root in Host.roots)
            {
                GameObject found = Find(root, names, rooted);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Calls methodName(value) on every component that has such a method.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = FindMethod(component.GetType(), methodName, value);
                if (method != null)
                {
                    received = true;
                    try
                    {
                        method.Invoke(component, new[] { value });
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(type);
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            var behaviour = component as Behaviour;
            if (behaviour != null)
            {
                Host.Added(behaviour);
            }
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        internal void RemoveComponent(Component component)
        {
            components.Remove(component);
            component.destroyed = true;
            var behaviour = component as Behaviour;
            if (behaviour != null)
            {
                Host.Removed(behaviour);
            }
        }

        internal void SetParent(GameObject parent)
        {
            bool wasActive = activeInHierarchy;
            Unlink();
            parentObject = parent;
            (parent == null ? Host.roots : parent.children).Add(this);
            Host.ActiveChanged(this, wasActive);
        }

        internal override void Teardown()
        {
            foreach (GameObject child in children.ToArray())
            {
                child.Teardown();
            }
            foreach (Component component in components.ToArray())
            {
                RemoveComponent(component);
            }
            Unlink();
            destroyed = true;
        }

        // A RectTransform takes the place of the plain Transform, keeping its position.
        Transform ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(transform))
            {
                return transform;
            }
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.gameObject = this;
            replacement.position = transform.position;
            components[components.IndexOf(transform)] = replacement;
            transform.destroyed = true;
            transform = replacement;
            return replacement;
        }

        void Unlink()
        {
            (parentObject == null ? Host.roots : parentObject.children).Remove(this);
            parentObject = null;
        }

        static GameObject Find(GameObject obj, string[] names, bool rooted)
        {
            if (!obj.activeSelf)
            {
                return null;
            }
            GameObject above = obj;
            int i = names.Length - 1;
            while (i >= 0 && above != null && above.name == names[i])
            {
                above = above.parentObject;
                i--;
            }
            if (i < 0 && (!rooted || above == null))
            {
                return obj;
            }
            foreach (GameObject child in obj.children)
            {
                GameObject found = Find(child, names, rooted);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        static MethodInfo FindMethod(Type type, string name, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    // Only one-parameter methods match; Unity's SendMessage also calls a receiver
                    // that takes no parameters.
                    if (method.Name == name && parameters.Length == 1)
                    {
                        Type parameter = parameters[0].ParameterType;
                        if (value == null ? !parameter.IsValueType || Nullable.GetUnderlyingType(parameter) != null : parameter.IsInstanceOfType(value))
                        {
                            return method;
                        }
                    }
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal override void Teardown()
        {
            gameObject.RemoveComponent(this);
        }
    }

    /// <summary>
    /// There is no enabled flag, unlike Unity's Behaviour, so a component runs whenever its object
    /// is active in the hierarchy.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield now, then one step per frame (after a WWW,
        /// once it is done). Returns null if the object is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!this || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine);
        }
    }

    /// <summary>
    /// Only a parent and a 2D screen position; Unity's Transform holds a Vector3 position with
    /// rotation, scale and access to its children.
    /// </summary>
    public class Transform : Component
    {
        internal Transform()
        {
        }

        public Transform parent
        {
            get { return gameObject.parentObject == null ? null : gameObject.parentObject.transform; }
            set { gameObject.SetParent(value == null ? null : value.gameObject); }
        }

        /// <summary>Screen position in pixels (of the pivot, for a UI rect).</summary>
        public Vector2 position { get; set; }
    }

    public class RectTransform : Transform
    {
        internal RectTransform()
        {
            pivot = new Vector2(0.5f, 0.5f);
        }

        public Vector2 pivot { get; set; }

        public Vector2 sizeDelta { get; set; }

        /// <summary>The rect relative to the pivot.</summary>
        public Rect rect
        {
            // The size is always sizeDelta; in Unity sizeDelta equals the rect size only when the
            // anchors meet at one point.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }

    /// <summary>
    /// Empty and a plain Component, whereas Unity's Camera is a Behaviour with many members.
    /// </summary>
    public class Camera : Component
    {
    }
}
