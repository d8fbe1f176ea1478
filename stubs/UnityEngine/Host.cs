// Stand-in for the Unity engine: the player loop that wakes, starts and updates components and steps coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly int startFrame;
        internal bool stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, int startFrame)
        {
            this.owner = owner;
            this.routine = routine;
            this.startFrame = startFrame;
        }
    }

    /// <summary>What the engine does each frame; everything runs on the thread that calls RunFrame.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        /// <summary>
        /// Calls Start on active components that have not started, then Update on active ones, then
        /// steps each coroutine started before this frame.
        /// </summary>
        public static void RunFrame()
        {
            frame++;
            Behaviour[] current = behaviours.ToArray();
            foreach (Behaviour behaviour in current)
            {
                if (behaviour && !behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    // What Start returns is dropped here, whereas Unity runs a Start that returns
                    // IEnumerator as a coroutine.
                    Call(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in current)
            {
                if (behaviour && behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    // LateUpdate and FixedUpdate are never called here, unlike Unity.
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.stopped && coroutine.startFrame < frame)
                {
                    // Any yielded value other than a WWW only waits one frame here; Unity would
                    // wait out a WaitForSeconds, or run a yielded IEnumerator or Coroutine to its
                    // end first.
                    var request = coroutine.routine.Current as WWW;
                    if (request == null || request.isDone)
                    {
                        Step(coroutine);
                    }
                }
            }
        }

        internal static void Added(Behaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (behaviour.gameObject.activeInHierarchy)
            {
                Awake(behaviour);
            }
        }

        /// <summary>
        /// Unlike Unity, no OnDisable or OnDestroy is called on removal; Awake, Start and Update
        /// are the only methods this host ever invokes.
        /// </summary>
        internal static void Removed(Behaviour behaviour)
        {
            behaviours.Remove(behaviour);
            StopCoroutines(behaviour);
        }

        // Waking happens once, on first activation; deactivation stops the object's coroutines.
        internal static void ActiveChanged(GameObject obj, bool wasActive)
        {
            bool active = obj.activeInHierarchy;
            if (active && !wasActive)
            {
                AwakeTree(obj);
            }
            else if (wasActive && !active)
            {
                StopTree(obj);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine, frame);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                coroutine.stopped = true;
                coroutines.Remove(coroutine);
            }
        }

        static void StopCoroutines(Behaviour owner)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == owner)
                {
                    coroutine.stopped = true;
                    coroutines.Remove(coroutine);
                }
            }
        }

        static void Awake(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        static void AwakeTree(GameObject obj)
        {
            foreach (Component component in obj.components.ToArray())
            {
                var behaviour = component as Behaviour;
                if (behaviour && obj.activeInHierarchy)
                {
                    Awake(behaviour);
                }
            }
            foreach (GameObject child in obj.children.ToArray())
            {
                if (child.activeInHierarchy)
                {
                    AwakeTree(child);
                }
            }
        }

        static void StopTree(GameObject obj)
        {
            foreach (Component component in obj.components)
            {
                var behaviour = component as Behaviour;
                if (behaviour != null)
                {
                    StopCoroutines(behaviour);
                }
            }
            foreach (GameObject child in obj.children)
            {
                StopTree(child);
            }
        }

        // Calls a parameterless lifecycle method of any visibility, declared on the class or a base.
        static object Call(Behaviour behaviour, string name)
        {
            Type type = behaviour.GetType();
            MethodInfo method;
            if (!lifecycle.TryGetValue((type, name), out method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                }
                lifecycle[(type, name)] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }
}
