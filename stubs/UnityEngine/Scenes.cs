// Stand-in for the Unity engine's scene manager and the Addressables package: scenes hold their root
// objects, and Addressables loads scenes, prefabs, sprites and fonts by address from a catalog that the
// host fills, finishing each operation in the next frame and counting what is released.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex = -1;
        internal readonly List<GameObject> roots = new();
    }

    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && SceneManager.loaded.Contains(data);
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data.roots.ToArray();

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object other) => other is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> loaded = new();
        private static SceneData active;

        internal static SceneData ActiveData()
        {
            if (loaded.Count == 0)
                Add(new SceneData { name = "Scene0", buildIndex = 0 });
            return active;
        }

        internal static void Add(SceneData scene)
        {
            loaded.Add(scene);
            active ??= scene;
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = null;
        }

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new(loaded[index]);
        public static Scene GetActiveScene() => new(ActiveData());
        public static Scene GetSceneByBuildIndex(int buildIndex) => new(loaded.FirstOrDefault(s => s.buildIndex == buildIndex));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            active = scene.data;
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // Unity throws when the object is not a root object; this stub moves any object, first
            // taking it out of its old scene's root list.
            go.sceneData?.roots.Remove(go);
            Engine.SetScene(go, scene.data);
            scene.data.roots.Add(go);
        }

        /// <summary>Destroys the scene's objects in the next frame; scene 0 is never unloaded.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var operation = new AsyncOperation();
            Engine.nextFrame.Add(() =>
            {
                Unload(scene.data);
                operation.Complete();
            });
            return operation;
        }

        internal static void Unload(SceneData scene)
        {
            // Unity can unload the build-index-0 scene while another scene stays loaded; this stub
            // never unloads it.
            if (scene == null || scene.buildIndex == 0 || !loaded.Contains(scene))
                return;
            foreach (GameObject root in scene.roots.ToList())
                Engine.DestroyNow(root);
            loaded.Remove(scene);
            if (active == scene)
                active = loaded[0];
        }

        /// <summary>Makes a scene and builds its objects; they wake up once all of them exist.</summary>
        internal static SceneData Load(string name, int buildIndex, Action build)
        {
            var scene = new SceneData { name = name, buildIndex = buildIndex };
            Add(scene);
            SceneData outer = Engine.loadingScene;
            Engine.loadingScene = scene;
            Engine.suspend++;
            try
            {
                build();
            }
            finally
            {
                Engine.suspend--;
                Engine.loadingScene = outer;
            }
            foreach (GameObject root in scene.roots.ToList())
                Engine.Activate(root);
            return scene;
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    internal sealed class Operation
    {
        internal bool done;
        internal bool released;
        internal object result;
        internal string key;
        internal Exception exception;
        internal Action callbacks;
        private TaskCompletionSource<object> source;

        internal Task<object> Task
        {
            get
            {
                source ??= new TaskCompletionSource<object>();
                if (done)
                    source.TrySetResult(result);
                return source.Task;
            }
        }

        internal void Complete(object result, Exception exception = null)
        {
            this.result = result;
            this.exception = exception;
            done = true;
            if (exception != null)
                Debug.LogException(exception);
            source?.TrySetResult(result);
            callbacks?.Invoke();
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly Operation operation;

        internal AsyncOperationHandle(Operation operation) { this.operation = operation; }

        public bool IsDone => operation != null && operation.done;
        public bool IsValid() => operation != null && !operation.released;
        public TObject Result => operation.result is TObject result ? result : default;
        public Exception OperationException => operation.exception;
        /// <summary>
        /// Only 0 or 1 in this stub; Addressables reports values in between while an operation
        /// runs.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None : operation.exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public Task<TObject> Task => operation.Task.ContinueWith(t => t.Result is TObject r ? r : default, TaskContinuationOptions.ExecuteSynchronously);

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> self = this;
                if (IsDone)
                    value(self);
                else
                    operation.callbacks += () => value(self);
            }
            // Unsubscribing does nothing here, so a handler added before completion still runs;
            // Addressables removes it.
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new(handle.operation);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly Operation operation;

        internal AsyncOperationHandle(Operation operation) { this.operation = operation; }

        public bool IsDone => operation != null && operation.done;
        public bool IsValid() => operation != null && !operation.released;
        public object Result => operation.result;
        public Exception OperationException => operation.exception;
        public float PercentComplete => IsDone ? 1f : 0f;
        public AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None : operation.exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                AsyncOperationHandle self = this;
                if (IsDone)
                    value(self);
                else
                    operation.callbacks += () => value(self);
            }
            remove { }
        }

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID;

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }

        public virtual object RuntimeKey => m_AssetGUID;
    }

    public static class Addressables
    {
        internal static readonly Dictionary<string, object> catalog = new();
        internal static readonly Dictionary<string, int> references = new();

        internal static void Reset()
        {
            catalog.Clear();
            references.Clear();
        }

        private static string Key(object key) => key is AssetReference reference ? reference.RuntimeKey as string : key as string;

        private static AsyncOperationHandle<T> Start<T>(object key, Func<string, object, object> load)
        {
            var operation = new Operation { key = Key(key) };
            Engine.nextFrame.Add(() =>
            {
                if (operation.key == null || !catalog.TryGetValue(operation.key, out object entry))
                {
                    operation.Complete(null, new KeyNotFoundException($"InvalidKeyException: no asset for key '{operation.key}'"));
                    return;
                }
                object result = load(operation.key, entry);
                references[operation.key] = references.GetValueOrDefault(operation.key) + 1;
                operation.Complete(result);
            });
            return new AsyncOperationHandle<T>(operation);
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => Start<T>(key, (_, entry) => entry);

        /// <summary>
        /// loadMode, activateOnLoad and priority are ignored. The scene is always added beside the
        /// open ones and becomes active only if none was, whereas Addressables in Single mode
        /// closes the other scenes and makes the new one active.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100) =>
            Start<SceneInstance>(key, (name, entry) => new SceneInstance { Scene = new Scene(SceneManager.Load(name, -1, (Action)entry)) });

        /// <summary>
        /// instantiateInWorldSpace is ignored; the clone is always made by Object.Instantiate with
        /// the parent alone.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false) =>
            Start<GameObject>(key, (_, entry) => Object.Instantiate((GameObject)entry, parent));

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            var operation = new Operation { key = scene.Scene.name };
            Engine.nextFrame.Add(() =>
            {
                SceneManager.Unload(scene.Scene.data);
                Release(scene.Scene.name);
                operation.Complete(scene);
            });
            return new AsyncOperationHandle<SceneInstance>(operation);
        }

        public static void Release<T>(T obj)
        {
            string key = catalog.FirstOrDefault(e => ReferenceEquals(e.Value, obj) && obj != null).Key;
            if (key == null)
                Debug.LogWarning("Addressables.Release was called on an object that Addressables was not previously aware of.");
            else
                Release(key);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release((AsyncOperationHandle)handle);

        public static void Release(AsyncOperationHandle handle)
        {
            if (!handle.IsValid())
                return;
            handle.operation.released = true;
            if (handle.IsDone && handle.Status == AsyncOperationStatus.Succeeded)
                Release(handle.operation.key);
        }

        private static void Release(string key)
        {
            if (references.GetValueOrDefault(key) > 0)
                references[key]--;
        }
    }
}
