/*
 * Snapshot of every saved setting, serialised as the JSON body of config.cfg. Field initialisers
 * are the first-run defaults and fill any field missing from the file; the constructor picks the
 * default language from the system language. InitializeConfig pushes a snapshot into the audio
 * engine, screen, cursor and GameConfig, and FinalizeConfig builds one back from their live state,
 * so a field added here needs a line in both.
 */
using UnityEngine;
using Mine.Localization;

public class GameConfigData
{

    public float UIShake = 1;

    public float generalVolume = 1;
    public float bgmVolume = 0.7f;
    public float seVolume = 1;
    public float playerVolume = 1;
    public float enemyVolume = 1;
    public float entityVolume = 1;
    public float menuVolume = 1;
    public float systemVolume = 1;

    public Vector2Int resolution = new(1280, 720);
    public int refreshRate = 0;
    public FullScreenMode fullScreenMode = FullScreenMode.Windowed;
    /// <summary>
    /// vSyncCount 1 waits for every vertical blank, and while it is non-zero Unity ignores
    /// targetFrameRate; 0 turns sync off.
    /// </summary>
    public int vSync = 1;
    public int targetFrameRate = 60;
    public float displayScale = 1;
    public bool showCursor = true;

    public float gaugeScale = 1;

    public Language language;

    public bool pauseOnInactive = true;

    public bool isManiac = false;
    public bool classic = false;
    public bool mute = false;

    public bool spirit = false;
    public bool costume = false;

    public GameConfigData()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Japanese: language = Language.JP; break;
            case SystemLanguage.English: language = Language.EN; break;
            case SystemLanguage.ChineseSimplified: language = Language.CHS; break;
            case SystemLanguage.ChineseTraditional: language = Language.CHT; break;
            case SystemLanguage.Korean: language = Language.KO; break;
            // Any other system language falls back to English.
            default: language = Language.EN; break;
        }
    }
    public void InitializeConfig()
    {
        // Each GameConfig Value assignment here also sets isChanged and runs that setting's
        // listeners.
        GameConfig.instance.UIShake.Value = UIShake;

        // Bus and category names must match the CriAtom project and the ones FinalizeConfig reads
        // back.
        CriAtomExAsr.SetBusVolume("MasterOut", generalVolume);
        CriAtom.SetCategoryVolume("BGM", bgmVolume);
        CriAtom.SetCategoryVolume("SE", seVolume);
        CriAtom.SetCategoryVolume("PLAYER", playerVolume);
        CriAtom.SetCategoryVolume("ENEMY", enemyVolume);
        CriAtom.SetCategoryVolume("ENTITY", entityVolume);
        CriAtom.SetCategoryVolume("MENU", menuVolume);
        CriAtom.SetCategoryVolume("SYSTEM", systemVolume);

        // Mode, size and refresh rate are applied together; windowed saves store refreshRate 0.
        Screen.SetResolution(resolution.x, resolution.y, fullScreenMode, refreshRate);
        QualitySettings.vSyncCount = vSync;
        Application.targetFrameRate = targetFrameRate;
        GameConfig.instance.displayScale.Value = displayScale;
        Cursor.visible = showCursor;

        GameConfig.instance.gaugeScale.Value = gaugeScale;

        GameConfig.instance.language.Value = language;

        GameConfig.instance.pauseOnInactive.Value = pauseOnInactive;

        GameConfig.instance.isManiac.Value = isManiac;
        GameConfig.instance.classic.Value = classic;
        GameConfig.instance.mute.Value = mute;

        GameConfig.instance.spirit.Value = spirit;
        GameConfig.instance.costume.Value = costume;
    }

    public static GameConfigData FinalizeConfig()
    {
        var data = new GameConfigData();

        data.UIShake = GameConfig.instance.UIShake.Value;

        // The ref overload writes the bus volume straight into the field.
        CriAtomExAsr.GetBusVolume("MasterOut", ref data.generalVolume);
        data.bgmVolume = CriAtom.GetCategoryVolume("BGM");
        data.seVolume = CriAtom.GetCategoryVolume("SE");
        data.playerVolume = CriAtom.GetCategoryVolume("PLAYER");
        data.enemyVolume = CriAtom.GetCategoryVolume("ENEMY");
        data.entityVolume = CriAtom.GetCategoryVolume("ENTITY");
        data.menuVolume = CriAtom.GetCategoryVolume("MENU");
        data.systemVolume = CriAtom.GetCategoryVolume("SYSTEM");

        // Windowed saves keep the window size; other modes keep the monitor's current mode, e.g. a
        // 1280x720 window on a 1920x1080 screen stores 1280x720 and refresh 0.
        if (Screen.fullScreenMode == FullScreenMode.Windowed)
        {
            data.resolution.x = Screen.width;
            data.resolution.y = Screen.height;
            data.refreshRate = 0;
        }
        else
        {
            data.resolution.x = Screen.currentResolution.width;
            data.resolution.y = Screen.currentResolution.height;
            data.refreshRate = Screen.currentResolution.refreshRate;
        }
        data.fullScreenMode = Screen.fullScreenMode;
        data.vSync = QualitySettings.vSyncCount;
        data.targetFrameRate = Application.targetFrameRate;
        data.displayScale = GameConfig.instance.displayScale.Value;
        // Read from Cursor.visible itself, so the cursor menu item's change is saved though it
        // never goes through GameConfig.
        data.showCursor = Cursor.visible;

        data.gaugeScale = GameConfig.instance.gaugeScale.Value;

        data.language = GameConfig.instance.language.Value;

        data.pauseOnInactive = GameConfig.instance.pauseOnInactive.Value;

        data.isManiac = GameConfig.instance.isManiac.Value;
        data.classic = GameConfig.instance.classic.Value;
        data.mute = GameConfig.instance.mute.Value;

        data.spirit = GameConfig.instance.spirit.Value;
        data.costume = GameConfig.instance.costume.Value;

        return data;
    }
}
