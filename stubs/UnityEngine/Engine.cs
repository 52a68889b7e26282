// Stand-in for Unity's engine, which no registry serves: assets, input, screen, time, the log and the
// player loop, the engine's part of the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>
        /// The host stores its assets before the first frame. A stored object is not in the scene.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            (asset as GameObject)?.LeaveScene();
            _assets[path] = asset;
        }

        public static Object Load(string path)
        {
            return _assets.GetValueOrDefault(path);
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return _assets.Where(asset => asset.Key.StartsWith(path + "/") && systemTypeInstance.IsInstanceOfType(asset.Value))
                .Select(asset => asset.Value).ToArray();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// The log goes to standard error, not to the screen.
        /// </summary>
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        /// <summary>
        /// The touches that the host sets for a frame.
        /// </summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Time
    {
        /// <summary>
        /// The player loop runs at 60 frames a second.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class PlayerLoop
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly HashSet<MonoBehaviour> _awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// One frame: Awake for each scene MonoBehaviour not awoken yet, as a scene loads; Start for
        /// each one not started yet, in creation order and including those created meanwhile, but none
        /// that is to be destroyed; then Update for each started one; then the deferred destroys.
        /// </summary>
        public static void RunFrame()
        {
            foreach (MonoBehaviour behaviour in scene.SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(_awoken.Add).ToList())
            {
                Call(behaviour, "Awake");
            }
            for (int i = 0; i < scene.Count; i++)
            {
                foreach (MonoBehaviour behaviour in scene[i].components.OfType<MonoBehaviour>().ToList())
                {
                    if (!pendingDestroys.Contains(behaviour) && !pendingDestroys.Contains(behaviour.gameObject) && _started.Add(behaviour))
                    {
                        Call(behaviour, "Start");
                    }
                }
            }
            foreach (GameObject go in scene.ToList())
            {
                foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(_started.Contains).ToList())
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Object o in pendingDestroys.Where(o => !o.destroyed).ToList())
            {
                (o as GameObject)?.DestroyNow();
                (o as Component)?.DestroyNow();
            }
            pendingDestroys.Clear();
        }

        /// <summary>
        /// Empties the scene, so that a fresh one can be built.
        /// </summary>
        public static void Clear()
        {
            scene.Clear();
            pendingDestroys.Clear();
            _awoken.Clear();
            _started.Clear();
        }

        /// <summary>
        /// Calls a method by name whatever its access, as Unity calls Awake, Start, Update and
        /// OnMouseUp. An exception is logged and the frame goes on, as in Unity.
        /// </summary>
        internal static void Call(object target, string methodName)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }
}
