// Stand-in for the Unity engine: time, input, application, logging, screen settings, yield instructions,
// the PlayerLoop API that UniTask hooks into, and JsonUtility (handed on to Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Input
    {
        internal static readonly HashSet<string> pressed = new();
        internal static readonly HashSet<string> held = new();
        internal static readonly Dictionary<string, float> axes = new();
        private static readonly HashSet<string> down = new();

        internal static void NewFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        /// <summary>
        /// Unity throws an ArgumentException for a button name not set up in the input settings,
        /// while this stub returns false.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetButton(string buttonName) => down.Contains(buttonName) || held.Contains(buttonName);
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        /// <summary>
        /// The raw value is returned, while Unity smooths keyboard and joystick axes toward their
        /// targets over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static bool GetMouseButton(int button) => GetButton("Mouse" + button);
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }

    public static class Application
    {
        // Set by the host, as the player settings would be.
        public static string version { get; set; } = "1.0";
        public static string companyName { get; set; } = "DefaultCompany";
        public static string streamingAssetsPath { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Unity gives the game's data folder here, while this stub returns the application's base
        /// directory.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory;
        /// <summary>
        /// Unity reports false in the editor outside play mode, while this stub is fixed at true.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        public static int targetFrameRate { get; set; } = -1;

        public static event Func<bool> wantsToQuit;

        internal static void Reset()
        {
            wantsToQuit = null;
            isFocused = true;
            streamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            targetFrameRate = -1;
        }

        /// <summary>Every wantsToQuit handler is asked; the application quits only when all agree.</summary>
        public static void Quit()
        {
            if (Host.quit)
                return;
            bool allow = true;
            if (wantsToQuit != null)
            {
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    allow &= handler();
            }
            if (!allow)
                return;
            Engine.SendToAll("OnApplicationQuit", null);
            Host.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
            Host.errors.Add(message?.ToString());
        }

        public static void LogException(Exception exception) => LogError(exception);
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed,
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        /// <summary>The desktop's mode, or the display mode in exclusive full screen; the host sets the desktop's.</summary>
        public static Resolution currentResolution { get; set; } = new() { width = 1920, height = 1080, refreshRate = 60 };
        /// <summary>The display modes in ascending order; the host sets them.</summary>
        public static Resolution[] resolutions { get; set; } = Array.Empty<Resolution>();

        /// <summary>
        /// The new size takes effect at once here, while Unity switches the resolution only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            if (fullscreenMode == FullScreenMode.ExclusiveFullScreen)
                currentResolution = new() { width = width, height = height, refreshRate = preferredRefreshRate };
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal Func<bool> ready;
        internal Coroutine waiting;
        internal bool stopped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        // UniTask reads this field by name.
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }

        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public bool isDone { get; private set; }
        /// <summary>
        /// Unity reports partial progress while an operation runs, while this stub gives only 0
        /// until Complete and 1 after it.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                    value(this);
                else
                    _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete()
        {
            isDone = true;
            _completed?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        /// <summary>
        /// The load type is ignored here, while Unity uses it to choose whether the method runs
        /// before or after the first scene loads.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public static class JsonUtility
    {
        // The engine serializes public and [SerializeField] fields only.
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo field in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        members.Add(field);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializerSettings settings = new() { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }
}

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
        public IntPtr updateFunction;
        public IntPtr loopConditionFunction;
    }

    public static class PlayerLoop
    {
        private static PlayerLoopSystem current = Engine.DefaultLoop();

        public static PlayerLoopSystem GetDefaultPlayerLoop() => Engine.DefaultLoop();
        public static PlayerLoopSystem GetCurrentPlayerLoop() => current;
        public static void SetPlayerLoop(PlayerLoopSystem loop) => current = loop;
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct Initialization { }

    public struct EarlyUpdate
    {
        public struct UpdatePreloading { }
    }

    public struct FixedUpdate
    {
        public struct ScriptRunBehaviourFixedUpdate { }
    }

    public struct PreUpdate { }

    public struct Update
    {
        public struct ScriptRunBehaviourUpdate { }
        public struct ScriptRunDelayedDynamicFrameRate { }
        public struct ScriptRunDelayedTasks { }
    }

    public struct PreLateUpdate { }

    public struct PostLateUpdate
    {
        public struct FinishFrameRendering { }
    }
}
