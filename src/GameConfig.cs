/*
 * Holds every setting in one lazily created instance. Each setting is a Data value that, when
 * assigned, marks isChanged and runs its action on every registered component. Load decrypts
 * config.cfg into GameConfigData and applies it here; Save, only when isChanged, encrypts
 * FinalizeConfig's snapshot back. RegistListener and UnregistListener route by EDataName through
 * the register table built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Mine.Localization;
using Mine.Encryption;


public class GameConfig
{
    /// <summary>
    /// Register and unregister delegates for one setting, kept in an array so lookup by EDataName
    /// needs no switch.
    /// </summary>
    public struct ListenerFunctions
    {

        public ListenerFunction Regist;

        public ListenerFunction Unregist;
    }



    public delegate void ListenerFunction(GameObject obj);
    private static GameConfig _instance;
    private readonly string path;
    /// <summary>
    /// Set by every Data assignment and by menu items; Save does nothing while it is false.
    /// </summary>
    public bool isChanged;
    public Data<float, GameObject> UIShake;
    public Data<float, Camera> displayScale;
    public Data<float, RectTransform> gaugeScale;
    public Data<Language, Localization> language;
    public Data<bool, Pause> pauseOnInactive;
    public Data<bool, GameObject> isManiac;
    public Data<bool, GameObject> classic;
    public Data<bool, GameObject> mute;
    public Data<bool, GameObject> spirit;
    public Data<bool, GameObject> costume;
    private ListenerFunctions[] register;
    public static GameConfig instance
    {
        get
        {
            if (_instance != null)
                return _instance;
            _instance = new GameConfig();
            return _instance;
        }
    }

    private GameConfig()
    {
        path = Application.streamingAssetsPath + "/config.cfg";
        isChanged = false;
        UIShake = new Data<float, GameObject>();
        displayScale = new Data<float, Camera>();
        gaugeScale = new Data<float, RectTransform>();
        language = new Data<Language, Localization>();
        pauseOnInactive = new Data<bool, Pause>();
        isManiac = new Data<bool, GameObject>();
        mute = new Data<bool, GameObject>();
        classic = new Data<bool, GameObject>();
        spirit = new Data<bool, GameObject>();
        costume = new Data<bool, GameObject>();
        // Centres the camera viewport at the scale: 0.8 gives rect (0.1, 0.1, 0.8, 0.8).
        displayScale.action += (value, camera) => camera.rect = new(0.5f * (1f - displayScale.Value), 0.5f * (1f - displayScale.Value), displayScale.Value, displayScale.Value);
        gaugeScale.action += (value, transform) => transform.localScale = new Vector2(value, value);
        language.action += (value, local) => local.LoadLocalizeData();
        pauseOnInactive.action += (value, pause) => pause.isPausable = value;
        // One slot per EDataName value, indexed by its integer; only the five settings below get
        // delegates.
        register = new ListenerFunctions[Enum.GetValues(typeof(EDataName)).Length];
        register[(int)EDataName.UIShake].Regist = UIShake.RegistListener;
        register[(int)EDataName.UIShake].Unregist = UIShake.UnregistListener;
        register[(int)EDataName.DisplayScale].Regist = displayScale.RegistListener;
        register[(int)EDataName.DisplayScale].Unregist = displayScale.UnregistListener;
        register[(int)EDataName.GaugeScale].Regist = gaugeScale.RegistListener;
        register[(int)EDataName.GaugeScale].Unregist = gaugeScale.UnregistListener;
        register[(int)EDataName.Language].Regist = language.RegistListener;
        register[(int)EDataName.Language].Unregist = language.UnregistListener;
        register[(int)EDataName.PauseOnInactive].Regist = pauseOnInactive.RegistListener;
        register[(int)EDataName.PauseOnInactive].Unregist = pauseOnInactive.UnregistListener;
    }

    /// <summary>
    /// Starts from GameConfigData defaults and overlays the fields present in the decrypted JSON,
    /// so a missing file or field keeps its default.
    /// </summary>
    public async UniTask Load()
    {
        var data = new GameConfigData();

        if (File.Exists(path))
        {
            try
            {
                using (StreamReader reader = new(path))
                    JsonUtility.FromJsonOverwrite(Mine.Encryption.Encryption.Decrypt(await reader.ReadToEndAsync()), data);
            }
            catch
            {
                // Read, decrypt and parse failures are swallowed; whatever data holds is still
                // applied below.
                isChanged = true;
            }
        }

        // The Value assignments inside also set isChanged and refresh listeners.
        data.InitializeConfig();
    }
    public async UniTask Save()
    {
        if (!isChanged)
            return;

        // Cleared before writing, so a failed write is not retried by a later Save until some
        // setting is assigned again.
        isChanged = false;

        try
        {
            using (MemoryStream mStream = new())
            {

                // The writer's disposal flushes the JSON into the MemoryStream, and ToArray still
                // works on the closed stream, giving the UTF-8 text to encrypt.
                using (var writer = new StreamWriter(mStream))
                    await writer.WriteAsync(JsonUtility.ToJson(GameConfigData.FinalizeConfig()));

                using (var writer = new StreamWriter(path))
                    await writer.WriteAsync(Mine.Encryption.Encryption.Encrypt(System.Text.Encoding.UTF8.GetString(mStream.ToArray())));
            }
        }
        catch
        {
            Debug.Log("Config Save Error!");
        }
    }

    public void InitExtraConfig()
    {
        instance.isManiac.Value = false;
        isChanged = true;
    }

    public bool IsExists()
    {
        return File.Exists(path);
    }

    public void RegistListener(EDataName name, GameObject obj)
    {
        register[(int)name].Regist(obj);
    }

    public void UnregistListener(EDataName name, GameObject obj)
    {
        register[(int)name].Unregist(obj);
    }

    /// <summary>
    /// One setting value plus the T2 components showing it; action applies a value to one
    /// component.
    /// </summary>
    public class Data<T1, T2>
    {
        private T1 value;
        public T1 Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // Any assignment, even of the same value, marks the config changed and re-runs
                // action for every listener.
                instance.isChanged = true;
                UpdateListener();
            }
        }

        public Action<T1, T2> action;

        private List<T2> listeners = new List<T2>();

        public void RegistListener(GameObject obj)
        {
            // Applies the current value as soon as a component joins; the same component
            // registered twice is added twice.
            var comp = obj.GetComponent<T2>();
            action(value, comp);
            listeners.Add(comp);
        }

        public void UpdateListener()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                action(value, listeners[i]);
            }
        }

        public void UnregistListener(GameObject obj)
        {
            var comp = obj.GetComponent<T2>();
            listeners.Remove(comp);
        }
    }
}
