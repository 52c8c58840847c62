/*
 * Builds the worlds the tests run in. Start copies the build's StreamingAssets into a new
 * temporary folder, clears the game singletons, starts the host on that folder and resets
 * UniTask's loop and the time scale, so no test sees another's state. The assembly attribute runs
 * tests one at a time, because they share this static engine state. The builders register
 * addressable assets and assemble menus, canvases and a level, all on Add and Go. Add gets or adds
 * a component and sets fields from name-value pairs in order. Wait, Near, Shown and Sound read
 * results back for assertions.
 */
using System;
using System.IO;
using System.Linq;
using Mine.Localization;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the test rigs: a fresh engine, game singletons and a temporary streaming-assets folder.
/// </summary>
public static class Rig
{
    /// <summary>
    /// Returns the folder so a test can plant files in it before the game reads them.
    /// </summary>
    public static string Start()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder.
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Directory.GetFiles throws if the build has no StreamingAssets folder. File.Copy does not
        // overwrite, which never matters here because the target folder is new.
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), folder);
        FreshSingletons();
        Host.Start(folder);
        // Drops whatever a previous test left waiting in UniTask's runners.
        PlayerLoopSystem loop = PlayerLoop.GetDefaultPlayerLoop();
        PlayerLoopHelper.Initialize(ref loop);
        // Puts normal time flow back in case the previous test changed it.
        Time.timeScale = 1f;
        return folder;
    }

    private static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // GetRelativePath keeps subfolders in place, and CreateDirectory does nothing when the
            // folder already exists.
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>The next use of each game singleton makes a new one, as a restarted game would.</summary>
    public static void FreshSingletons()
    {
        // Each type must have a private static _instance field. Otherwise GetField returns null
        // and SetValue throws NullReferenceException.
        foreach (Type type in new[] { typeof(AddressableSceneManager), typeof(GameConfig), typeof(StatisticsCounter), typeof(SoundManager) })
            type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>The fade prefab and a scene of one named object for each address.</summary>
    public static void Catalog(params string[] scenes)
    {
        // SimpleFade is registered as a prefab with a FadeController driving an Image.
        Host.Catalog("SimpleFade", Host.Prefab(() =>
        {
            var fade = new GameObject("SimpleFade", typeof(RectTransform));
            Add<FadeController>(fade, "_image", fade.AddComponent<Image>());
            return fade;
        }));
        // Each loop iteration captures its own scene variable, so every address creates an object
        // with its own name.
        foreach (string scene in scenes)
            Host.Catalog(scene, (Action)(() => new GameObject(scene)));
    }

    /// <summary>Scene 0 with the ApplicationInitializer, as the game starts.</summary>
    public static void Boot()
    {
        // Boot's ApplicationInitializer uses the three scene addresses that Catalog has just
        // registered.
        Catalog("Error", "Title", "Language");
        Host.FirstScene(() => Add<ApplicationInitializer>(new GameObject("Init"),
            "errorScene", new AssetReference("Error"), "firstScene", new AssetReference("Title"), "languageScene", new AssetReference("Language")));
    }

    public static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>Blank fonts in the catalog, one per language, and the asset that loads them.</summary>
    public static LocaleFontAsset Fonts()
    {
        var asset = ScriptableObject.CreateInstance<LocaleFontAsset>();
        // One blank font is registered per Language value under "Font" plus the value, for example
        // "FontEN". The localization test counts references to these.
        Host.Set(asset, "LocaleFonts", Enum.GetValues<Language>().Select(language =>
        {
            Host.Catalog("Font" + language, Host.Blank<Font>("Font" + language));
            return new LocaleFontAsset.LocaleFont { locale = language, font = new AssetReference("Font" + language) };
        }).ToArray());
        return asset;
    }

    /// <summary>A DescriptionText following the language setting; call inside Host.Build.</summary>
    public static DescriptionText Description(string localizePath = "Description", Transform parent = null)
    {
        // Passing true makes the object with a RectTransform, as UI components need.
        GameObject go = Go("Description", parent, true);
        DescriptionText description = Add<DescriptionText>(go, "text", go.AddComponent<Text>(), "localizePath", localizePath, "localeFont", Fonts());
        // SyncConfig on the language setting is what makes the text follow language changes.
        Add<SyncConfig>(go, "dataNames", new[] { EDataName.Language });
        return description;
    }

    /// <summary>A menu of items placed 10 apart, each calling Probe.Hit with its index on Fire; call inside Host.Build.</summary>
    public static TMenu Menu<TMenu>(Transform parent, int items, params object[] fields) where TMenu : Menu
    {
        GameObject go = Go("Menu", parent, true);
        Probe probe = go.AddComponent<Probe>();
        for (int i = 0; i < items; i++)
        {
            // Item i sits at y = -10 × i, so items 0, 1 and 2 are at 0, -10 and -20.
            GameObject item = Go("Item" + i, go.transform, true);
            item.transform.localPosition = new Vector3(0, -10 * i, 0);
            var submit = new UnityEvent();
            // The persistent call passes the loop index, so Probe.hit holds the number of the item
            // that was submitted.
            Host.AddPersistentCall(submit, probe, "Hit", i);
            Add<MenuItemScript>(item, "descriptionKey", "", "submitEvent", submit);
        }
        // The selector and description go under the parent, not the menu. Caller fields are
        // appended after these, so they can override them.
        return Add<TMenu>(go, new object[] { "selector", Add<Selector>(Go("Selector", parent, true)), "description", Description("", parent), "axisName", "Vertical" }.Concat(fields).ToArray());
    }

    /// <summary>A canvas with a fading group and a menu; call inside Host.Build or Host.Prefab.</summary>
    public static T Canvas<T>(string name, params object[] fields) where T : BaseCanvas
    {
        GameObject root = Go(name, null, true);
        CanvasGroup group = root.AddComponent<CanvasGroup>();
        Menu menu = Menu<Menu>(root.transform, 2);
        // Every canvas fades over 0.1 seconds and holds a two-item menu.
        return Add<T>(root, new object[] { "canvasGroup", group, "fadeTime", 0.1f, "menu", menu }.Concat(fields).ToArray());
    }

    public static TMPro.TextMeshProUGUI Tmp(Transform parent, string name = "Text") => Go(name, parent, true).AddComponent<TMPro.TextMeshProUGUI>();

    /// <summary>A level's shared parts: the event asset, the GameMaster with PlayerStatus, AcidManager and
    /// MainGameBGM, a noise prefab and a player made from its prefab; the player is built inside Host.Build.</summary>
    public sealed class Level
    {
        /// <summary>
        /// The player, acid manager and BGM all share this one event asset, and Start raises its
        /// game start event.
        /// </summary>
        public GameEventAsset events = ScriptableObject.CreateInstance<GameEventAsset>();
        public GameObject master, playerPrefab, noise, particle;
        public PlayerStatus status;
        public AcidManager acid;
        public MainGameBGM bgm;
        public Player player;

        /// <summary>
        /// With spawnPlayer false the prefab is still made, but player stays null.
        /// </summary>
        public Level(bool spawnPlayer = true)
        {
            Catalog("Level0", "MainMenu", "Title");
            particle = Host.Prefab(() => Go("Particle"));
            noise = Host.Prefab(() =>
            {
                GameObject go = Go("Noise");
                go.AddComponent<SpriteRenderer>();
                // The noise collider is a trigger.
                go.AddComponent<BoxCollider>().isTrigger = true;
                Add<Noise>(go, "spreadSpeed", 2f, "alphaCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f));
                return go;
            });
            playerPrefab = Host.Prefab(() =>
            {
                GameObject go = Go("Player");
                go.tag = "Player";
                go.AddComponent<Animator>();
                go.AddComponent<Rigidbody>();
                go.AddComponent<BoxCollider>();
                // This one attack entry is where the player tests get their hit stop of 0.1 and
                // blow powers of 2 and 1.
                Add<AttackParameterHolder>(go, "attackParameterList", new System.Collections.Generic.List<AttackParameterContainer>
                {
                    new() { damage = 1, speedHitStop = 0.1f, waitHitStop = 0.1f, blowPower = 2f, blowupPower = 1f },
                });
                Add<Player>(go, "_gameEvent", events, "soundPlayer", go.AddComponent<CriAtomSource>(), "spearTrail", go.AddComponent<TrailRenderer>(), "angleSpeed", 360f);
                return go;
            });
            Host.Build(() =>
            {
                master = Go("GameMaster");
                master.tag = "GameMaster";
                // Each counter is a child named Coin, Key or Potion, so tests find it with
                // master.transform.Find. Red is the colour that marks a change.
                Inventory Count(string name)
                {
                    TMPro.TextMeshProUGUI text = Tmp(master.transform, name);
                    return Add<Inventory>(text.gameObject, "text", text, "activeColor", new Color(1f, 0f, 0f));
                }
                status = Add<PlayerStatus>(master, "coinText", Count("Coin"), "keyText", Count("Key"), "potionText", Count("Potion"));
                acid = Add<AcidManager>(master, "gameEvent", events, "clampAcidDensity", new Vector2(0f, 100f), "deluteAcidDensityPerPotion", 10f,
                    "coefAlertAcidDensity", 5f, "coefDeluteAlertAcidDensity", 10f);
                bgm = Add<MainGameBGM>(master, "gameEvent", events, "soundPlayer", master.AddComponent<CriAtomSource>(), "miliTimeFadeInOnAlert", 1000, "miliTimeFadeOutOnGameEnd", 2000);
                if (spawnPlayer)
                    player = UnityEngine.Object.Instantiate(playerPrefab).GetComponent<Player>();
            });
        }

        public void Start()
        {
            // The ?. skips the call when nothing is subscribed. The step after it lets listeners
            // run their first frame.
            events.onGameStart?.Invoke();
            Host.Step();
        }
    }

    /// <summary>
    /// Throws NullReferenceException if the component's object has no CriAtomSource.
    /// </summary>
    public static CriAtomExPlayer Sound(Component component) => component.GetComponent<CriAtomSource>().player;

    /// <summary>SoundManager's one player, which plays the menu sounds.</summary>
    public static CriAtomExPlayer MenuSound() =>
        (CriAtomExPlayer)typeof(SoundManager).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SoundManager.instance);

    /// <summary>
    /// Unity's == on Vector3 and Quaternion allows tiny float differences, so these check
    /// approximate equality.
    /// </summary>
    public static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"{expected} != {actual}");
    public static void Near(Quaternion expected, Quaternion actual) => Assert.True(expected == actual, $"{expected} != {actual}");

    /// <summary>
    /// Legacy Text is read first, then TextMeshPro text.
    /// </summary>
    public static string Shown(Component component) =>
        component.GetComponent<Text>()?.text ?? component.GetComponent<TMPro.TMP_Text>().text;

    /// <summary>
    /// Steps the host until the task leaves Pending and fails the test if it never does. GetResult
    /// rethrows a faulted task's exception.
    /// </summary>
    public static T Wait<T>(UniTask<T> task)
    {
        Assert.True(Host.RunUntil(() => task.Status != UniTaskStatus.Pending), "task did not finish");
        return task.GetAwaiter().GetResult();
    }

    public static void Wait(UniTask task)
    {
        Assert.True(Host.RunUntil(() => task.Status != UniTaskStatus.Pending), "task did not finish");
        task.GetAwaiter().GetResult();
    }

    /// <summary>A game object with a component whose serialized fields are set by name.</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        // An existing component of the type is reused, so a second Add on the same object only
        // sets more fields. Pairs are read in order, so a later name overwrites an earlier one. An
        // odd-length list throws IndexOutOfRangeException on its last name.
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            Host.Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    public static GameObject Go(string name, Transform parent = null, bool ui = false)
    {
        // UI objects get their RectTransform when they are created. SetParent with false keeps the
        // local position, rotation and scale.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }
}

/// <summary>Records which menu item was submitted.</summary>
public class Probe : MonoBehaviour
{
    /// <summary>
    /// -1 means no item has been submitted yet.
    /// </summary>
    public int hit = -1;

    public void Hit(int index) => hit = index;
}
