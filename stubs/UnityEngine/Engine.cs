// Stand-in for Unity's player loop: the scene, the messages (Awake, OnEnable, Start, Update,
// OnDisable, OnDestroy), coroutines, Instantiate's copy of serialized fields and deferred Destroy.
// Frames are a fixed 1/30 s of game time scaled by Time.timeScale; nothing waits in real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal const float FrameLength = 1f / 30f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static TextWriter Out = Console.Out;
        internal static TextWriter LogOut = Console.Error;
        internal static int ExceptionCount;

        internal static IEnumerable<Component> ActiveComponents()
        {
            return components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
        }

        internal static void Log(object message)
        {
            LogOut.WriteLine(message);
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            ExceptionCount++;
            var at = (e.StackTrace ?? string.Empty).Split('\n').FirstOrDefault()?.Trim();
            Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(at) ? string.Empty : " (" + at + ")"));
        }

        /// <summary>Runs a message if the most derived class that declares it has one.</summary>
        internal static void Send(MonoBehaviour behaviour, string message)
        {
            var type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, InstanceFlags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }

            if (method == null) return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>
        /// Brings the messages of a subtree in line with its activity: Awake once when first active,
        /// OnEnable and OnDisable as it changes. Safe to call again from inside a message.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            go.appliedActive = go.activeInHierarchy;
            for (var i = 0; i < go.components.Count; i++)
                if (go.components[i] is MonoBehaviour mb) Sync(mb);
            foreach (var child in go.transform.children.ToList())
                Refresh(child.gameObject);
        }

        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            var active = mb.gameObject.appliedActive;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }

            var enable = active && mb.enabled;
            if (enable != mb.enableCalled)
            {
                mb.enableCalled = enable;
                Send(mb, enable ? "OnEnable" : "OnDisable");
            }

            if (!active) StopCoroutines(mb);
        }

        internal static Object Clone(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            roots.Add(copy);
            Refresh(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { activeSelfValue = source.activeSelfValue };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(c);
                map[component] = c;
            }

            foreach (var child in source.transform.children)
                copy.transform.LinkChild(CloneTree(child.gameObject, map).transform);
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: public and [SerializeField] fields of value, string and
        /// object types (and lists of them), references into the clone pointing at the copies.
        /// Events start without the original's runtime listeners; everything else keeps its
        /// initial value.
        /// </summary>
        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(InstanceFlags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                    {
                        if (f.GetValue(copy) == null) f.SetValue(copy, Activator.CreateInstance(f.FieldType));
                    }
                    else if (IsSerializable(f.FieldType))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsValueType) return type.Namespace == "UnityEngine";
            if (type.IsArray) return IsSerializable(type.GetElementType());
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is IList list && !(value is string))
            {
                var copy = value is Array array
                    ? (IList)Array.CreateInstance(array.GetType().GetElementType(), array.Length)
                    : (IList)Activator.CreateInstance(value.GetType());
                for (var i = 0; i < list.Count; i++)
                {
                    if (copy is Array) copy[i] = CopyValue(list[i], map);
                    else copy.Add(CopyValue(list[i], map));
                }

                return copy;
            }

            return value;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null) return;
            destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.activeSelfValue = false;
                Refresh(go);
                DestroyTree(go);
                go.transform.Detach();
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    mb.enabled = false;
                    Send(mb, "OnDestroy");
                }

                c.gameObject.components.Remove(c);
                components.Remove(c);
                c.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToList())
                DestroyTree(child.gameObject);
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                c.destroyed = true;
                components.Remove(c);
            }

            go.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Out.WriteLine("Error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                ExceptionCount++;
                return null;
            }

            var coroutine = new Coroutine(owner, routine);
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in routines.Where(c => c.owner == (object)owner).ToList())
            {
                c.done = true;
                routines.Remove(c);
            }
        }

        /// <summary>Runs a coroutine up to its next yield and sets what it waits for.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                }

                if (c.done) return;
                if (!more)
                {
                    c.done = true;
                    routines.Remove(c);
                    foreach (var waiter in c.waiters.ToList())
                    {
                        waiter.waiting = false;
                        Step(waiter);
                    }

                    return;
                }

                var current = c.routine.Current;
                if (current is Coroutine inner)
                {
                    if (inner.done) continue;
                    c.waiting = true;
                    inner.waiters.Add(c);
                    return;
                }

                c.resumeFrame = Time.frameCount + 1;
                c.resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : float.MinValue;
                return;
            }
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameLength * Time.timeScale;
            Time.time += Time.deltaTime;

            var behaviours = components.OfType<MonoBehaviour>().ToList();
            foreach (var mb in behaviours)
            {
                if (mb.destroyed || !mb.enableCalled || mb.started) continue;
                mb.started = true;
                Send(mb, "Start");
            }

            foreach (var mb in behaviours)
                if (!mb.destroyed && mb.enableCalled && mb.started) Send(mb, "Update");

            foreach (var c in routines.ToList())
                if (!c.done && !c.waiting && c.resumeFrame <= Time.frameCount && c.resumeTime <= Time.time) Step(c);

            foreach (var item in destroyQueue.Where(d => d.Key <= Time.time).ToList())
            {
                destroyQueue.Remove(item);
                DestroyNow(item.Value);
            }
        }

        /// <summary>Ends the current scene at once, so a new one starts from nothing.</summary>
        internal static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear();
            components.Clear();
            routines.Clear();
            destroyQueue.Clear();
            Time.timeScale = 1f;
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            ExceptionCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done, waiting;
        internal int resumeFrame;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
