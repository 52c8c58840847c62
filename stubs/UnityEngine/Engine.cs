// Stand-in for the Unity engine: the runtime that the engine would be. It sends script messages by
// reflection, runs coroutines, clones objects, destroys them at the end of the frame and steps the frame
// loop through the PlayerLoop, so UniTask's runners take part as in the engine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        private static readonly List<Coroutine> coroutines = new();
        private static readonly List<Object> destroyQueue = new();
        internal static readonly List<Action> nextFrame = new();
        internal static int suspend;
        internal static int assetDepth;
        internal static SceneData loadingScene;
        private static double fixedAccumulator;
        internal static EngineContext context;

        internal static void Reset()
        {
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            suspend = assetDepth = 0;
            loadingScene = null;
            fixedAccumulator = 0;
            context = new EngineContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        internal static SceneData NewObjectScene()
        {
            if (assetDepth > 0)
                return null;
            return loadingScene ?? SceneManager.ActiveData();
        }

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transform.children)
                SetScene(child.gameObject, scene);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
            {
                foreach (GameObject go in Tree(child.gameObject))
                    yield return go;
            }
        }

        internal static IEnumerable<GameObject> AllObjects() =>
            SceneManager.loaded.ToList().SelectMany(s => s.roots.ToList()).SelectMany(Tree);

        private static List<MonoBehaviour> LiveBehaviours() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();

        // ---- script messages ----

        /// <summary>Calls a message method by name, private ones in base classes included; the most derived one wins.</summary>
        internal static void Send(object target, string name, object arg)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                messages[(type, name)] = method;
            }
            if (method == null)
                return;
            try
            {
                // A returned IEnumerator is dropped, so an IEnumerator Start never runs its body
                // past creation; Unity runs such a Start as a coroutine.
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Brings every script of a hierarchy in line with its active and enabled state.</summary>
        internal static void Activate(GameObject root)
        {
            if (root.sceneData == null || suspend > 0)
                return;
            foreach (GameObject go in Tree(root).ToList())
            {
                foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
                    Refresh(behaviour);
            }
        }

        internal static void Refresh(MonoBehaviour behaviour)
        {
            GameObject go = behaviour.gameObject;
            if (behaviour.destroyed || go.sceneData == null || suspend > 0)
                return;
            bool active = go.activeInHierarchy;
            if (active && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake", null);
            }
            bool live = go.activeInHierarchy && behaviour.enabled && !behaviour.destroyed;
            if (live && !behaviour.live)
            {
                behaviour.live = true;
                Send(behaviour, "OnEnable", null);
            }
            else if (!live && behaviour.live)
            {
                behaviour.live = false;
                Send(behaviour, "OnDisable", null);
            }
            if (!go.activeInHierarchy)
                StopCoroutines(behaviour);
        }

        internal static void UpdateScripts()
        {
            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                if (!b.live)
                    continue;
                b.started = true;
                Send(b, "Start", null);
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.live && b.started))
                Send(b, "Update", null);
        }

        internal static void FixedUpdateScripts()
        {
            foreach (MonoBehaviour b in LiveBehaviours().Where(b => b.started))
            {
                if (b.live)
                    Send(b, "FixedUpdate", null);
            }
        }

        internal static void SendToAll(string name, object arg)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
                Send(b, name, arg);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner))
                c.stopped = true;
        }

        private static void Advance(Coroutine c)
        {
            while (!c.stopped)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.stopped = true;
                    break;
                }
                if (c.stopped)
                    break;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.stopped = true;
                        // A coroutine waiting on this one goes on in the same frame.
                        if (c.waiting != null && !c.waiting.stopped)
                            Advance(c.waiting);
                        break;
                    }
                    continue;
                }
                object current = top.Current;
                int frame = Time.frameCount;
                switch (current)
                {
                    case WaitForSeconds wait:
                        float until = Time.time + wait.m_Seconds;
                        c.ready = () => Time.time >= until;
                        return;
                    case Coroutine other:
                        if (other.stopped)
                            continue;
                        other.waiting = c;
                        c.ready = () => false;
                        return;
                    case AsyncOperation operation:
                        c.ready = () => operation.isDone;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        // Any other yield value, WaitForEndOfFrame and WaitForFixedUpdate
                        // included, resumes at the next frame's coroutine step; Unity resumes
                        // those at the end of the same frame or after a fixed step.
                        c.ready = () => Time.frameCount > frame;
                        return;
                }
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.stopped && c.ready())
                    Advance(c);
            }
            coroutines.RemoveAll(c => c.stopped);
        }

        // ---- destroying ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null)
                destroyQueue.Add(obj);
        }

        internal static void DestroyQueued()
        {
            List<Object> queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object obj in queue)
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Tree(go).ToList();
                List<MonoBehaviour> behaviours = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour b in behaviours.Where(b => b.live))
                {
                    b.live = false;
                    Send(b, "OnDisable", null);
                }
                foreach (MonoBehaviour b in behaviours)
                {
                    StopCoroutines(b);
                    if (b.awoken)
                        Send(b, "OnDestroy", null);
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                }
                if (go.transform.parent is Transform parent)
                    parent.children.Remove(go.transform);
                else
                    go.sceneData?.roots.Remove(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    if (b.live)
                    {
                        b.live = false;
                        Send(b, "OnDisable", null);
                    }
                    StopCoroutines(b);
                    if (b.awoken)
                        Send(b, "OnDestroy", null);
                }
                // A Transform is removed here like any other component, while Unity refuses to
                // destroy a Transform and logs an error.
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Transform parent, bool deferActivation = false)
        {
            var map = new Dictionary<Object, Object>();
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                suspend++;
                GameObject root;
                try
                {
                    var pairs = new List<(Object, Object)>();
                    root = CloneTree(source, parent, map, pairs);
                    root.name = source.name + "(Clone)";
                    foreach ((Object from, Object to) in pairs)
                        CopyFields(from, to, map);
                }
                finally
                {
                    suspend--;
                }
                if (!deferActivation)
                    Activate(root);
                return map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Object, Object)> pairs)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag,
                layer = source.layer,
            };
            clone.activeSelfValue = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            pairs.Add((source.transform, clone.transform));
            if (parent != null)
                clone.transform.SetParent(parent, false);
            foreach (Component component in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
                pairs.Add((component, copy));
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, clone.transform, map, pairs);
            return clone;
        }

        private static bool IsSerialized(FieldInfo field) =>
            !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized
            && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
            && IsSerializable(field.FieldType);

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsAbstract
                && (type.IsValueType || type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        /// <summary>Copies what the engine serializes: public and [SerializeField] fields, deep, with references remapped.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                        field.SetValue(to, CloneValue(field.GetValue(from), map));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field of a serializable class type stays null in the clone, whereas
                // Unity's serializer cannot keep null there and gives the clone a new default
                // instance.
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                        newList.Add(CloneValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }

        // ---- the frame ----

        internal static void Frame()
        {
            float step = Host.frameTime;
            Time.frameCount++;
            Time.unscaledDeltaTime = step;
            Time.unscaledTime += step;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            // Unlike Unity's maximum delta time, no cap limits the accumulator, so a long frame
            // runs every fixed step that fits into it.
            fixedAccumulator += Time.deltaTime;
            Input.NewFrame();
            foreach (PlayerLoopSystem system in LowLevel.PlayerLoop.GetCurrentPlayerLoop().subSystemList)
            {
                if (system.type == typeof(UnityEngine.PlayerLoop.FixedUpdate))
                {
                    float deltaTime = Time.deltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    while (fixedAccumulator >= Time.fixedDeltaTime - 1E-6)
                    {
                        fixedAccumulator -= Time.fixedDeltaTime;
                        RunSystem(system);
                    }
                    Time.deltaTime = deltaTime;
                }
                else
                {
                    RunSystem(system);
                }
            }
        }

        private static void RunSystem(PlayerLoopSystem system)
        {
            system.updateDelegate?.Invoke();
            if (system.subSystemList == null)
                return;
            foreach (PlayerLoopSystem sub in system.subSystemList)
                RunSystem(sub);
        }

        /// <summary>Finishes the asynchronous operations that were started in the frame before.</summary>
        internal static void CompleteOperations()
        {
            List<Action> actions = nextFrame.ToList();
            nextFrame.Clear();
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static PlayerLoopSystem DefaultLoop()
        {
            static PlayerLoopSystem System<T>(PlayerLoopSystem.UpdateFunction update = null) => new() { type = typeof(T), updateDelegate = update };
            static PlayerLoopSystem Phase<T>(params PlayerLoopSystem[] subs) => new() { type = typeof(T), subSystemList = subs };
            return new PlayerLoopSystem
            {
                subSystemList = new[]
                {
                    Phase<UnityEngine.PlayerLoop.Initialization>(),
                    Phase<UnityEngine.PlayerLoop.EarlyUpdate>(System<UnityEngine.PlayerLoop.EarlyUpdate.UpdatePreloading>(CompleteOperations)),
                    Phase<UnityEngine.PlayerLoop.FixedUpdate>(System<UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate>(FixedUpdateScripts)),
                    Phase<UnityEngine.PlayerLoop.PreUpdate>(),
                    Phase<UnityEngine.PlayerLoop.Update>(
                        System<UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate>(UpdateScripts),
                        System<UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate>(RunCoroutines),
                        System<UnityEngine.PlayerLoop.Update.ScriptRunDelayedTasks>(() => context.Run())),
                    Phase<UnityEngine.PlayerLoop.PreLateUpdate>(),
                    Phase<UnityEngine.PlayerLoop.PostLateUpdate>(System<UnityEngine.PlayerLoop.PostLateUpdate.FinishFrameRendering>(DestroyQueued)),
                },
            };
        }
    }

    /// <summary>The main thread's synchronization context: continuations posted to it run in the next frame's Update.</summary>
    internal sealed class EngineContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            queue.Enqueue((s => { d(s); done.Set(); }, state));
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void Run()
        {
            for (int count = queue.Count; count > 0 && queue.TryDequeue(out var item); count--)
            {
                try
                {
                    item.Item1(item.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
