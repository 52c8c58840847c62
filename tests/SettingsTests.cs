/*
 * Checks the settings menu items and GameConfig persistence. Most tests load the config first,
 * then build one item at a time with Item and drive it with Nudge. Nudge pulses the Horizontal
 * axis from zero, so each repeat reads as a new press. The persistence tests save, then clear the
 * singletons and the engine values, reload, and check that screen size, volume, camera, gauge and
 * pause listeners come back. Sounds counts starts of the shared menu sound player, which shows
 * when an item makes a noise.
 */
using System.IO;
using Mine.Localization;
using TMPro;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Every item gets a TextMeshPro text to show its value and is enabled once built. Tests
    /// disable an item before building the next, so only one item reacts to input.
    /// </summary>
    private static T Item<T>(params object[] fields) where T : ConfigMenuItem
    {
        T item = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go(typeof(T).Name, null, true);
            go.AddComponent<TextMeshProUGUI>();
            item = Rig.Add<T>(go, fields);
        });
        item.enabled = true;
        return item;
    }

    /// <summary>
    /// The axis goes to zero and then to the direction in separate frames, so each repeat is a
    /// fresh press. It ends at zero, so no hold-repeat follows.
    /// </summary>
    private static void Nudge(float direction, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Host.Axis("Horizontal", 0f);
            Host.Step();
            Host.Axis("Horizontal", direction);
            Host.Step();
        }
        Host.Axis("Horizontal", 0f);
        Host.Step();
    }

    private static int Sounds() => Rig.MenuSound().startCount;

    [Fact]
    public void SavedSettingsComeBackToScreenSoundAndListeners()
    {
        Rig.Start();
        // Loading first creates the config instance with its stored values before they are changed
        // and saved.
        Rig.Wait(GameConfig.instance.Load());
        Screen.SetResolution(1600, 900, FullScreenMode.Windowed);
        CriAtom.SetCategoryVolume("BGM", 0.3f);
        GameConfig.instance.displayScale.Value = 0.8f;
        GameConfig.instance.gaugeScale.Value = 0.5f;
        GameConfig.instance.pauseOnInactive.Value = false;
        Rig.Wait(GameConfig.instance.Save());

        // Changing the engine values and clearing the singletons means only the reload can bring
        // the saved values back.
        Screen.SetResolution(640, 480, FullScreenMode.Windowed);
        CriAtom.SetCategoryVolume("BGM", 1f);
        Rig.FreshSingletons();
        Camera camera = null;
        Pause pause = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Camera", null, true);
            camera = go.AddComponent<Camera>();
            pause = Rig.Add<Pause>(go, "_gameEvent", ScriptableObject.CreateInstance<GameEventAsset>());
            Rig.Add<SyncConfig>(go, "dataNames", new[] { EDataName.DisplayScale, EDataName.GaugeScale, EDataName.PauseOnInactive });
        });
        Rig.Wait(GameConfig.instance.Load());

        Assert.Equal(1600, Screen.width);
        Assert.Equal(0.3f, CriAtom.GetCategoryVolume("BGM"));
        // Display scale 0.8 gives a viewport 0.8 wide and centred: x = (1 − 0.8) / 2 = 0.1.
        Assert.Equal(0.1f, camera.rect.x, 5);
        Assert.Equal(0.8f, camera.rect.width, 5);
        Assert.Equal(0.5f, camera.transform.localScale.x);
        Assert.False(pause.isPausable);
        // InitExtraConfig turns isManiac back off even after it was set.
        GameConfig.instance.isManiac.Value = true;
        GameConfig.instance.InitExtraConfig();
        Assert.False(GameConfig.instance.isManiac.Value);
    }

    [Fact]
    public void UndecryptableSettingsFileGivesDefaultsAndIsRewritten()
    {
        string folder = Rig.Start();
        // Plain text cannot be decrypted, so Load falls back to defaults and replaces the BGM
        // volume of 0.1 with 0.7.
        File.WriteAllText(Path.Combine(folder, "config.cfg"), "not encrypted");
        CriAtom.SetCategoryVolume("BGM", 0.1f);
        Rig.Wait(GameConfig.instance.Load());
        Assert.Equal(0.7f, CriAtom.GetCategoryVolume("BGM"));

        Rig.Wait(GameConfig.instance.Save());
        // The file is written again as encrypted JSON that holds the default volume.
        Assert.Contains("\"bgmVolume\":0.7", Mine.Encryption.Encryption.Decrypt(File.ReadAllText(Path.Combine(folder, "config.cfg"))));
    }

    [Fact]
    public void TogglesFlipAndWriteTheirSettings()
    {
        Rig.Start();
        Rig.Wait(GameConfig.instance.Load());
        DescriptionText description = null;
        Host.Build(() => description = Rig.Description());
        var items = new ConfigMenuItem[]
        {
            Item<ConfigClassic>(), Item<ConfigMute>(), Item<ConfigSpirit>(), Item<ConfigCursor>(),
            Item<ConfigPauseInactive>(), Item<ConfigOverPower>(),
        };
        items[4].SetDescriptionKey(description);
        items[5].SetDescriptionKey(description);
        // All six toggles are enabled, so one right nudge flips each once. Their texts become ON,
        // ON, ON, HIDE, RUN and OVERPOWER.
        Nudge(1f);

        Assert.True(GameConfig.instance.classic.Value && GameConfig.instance.mute.Value && GameConfig.instance.spirit.Value);
        Assert.False(Cursor.visible);
        Assert.False(GameConfig.instance.pauseOnInactive.Value);
        Assert.Equal(new[] { "ON", "ON", "ON", "HIDE", "RUN", "OVERPOWER" }, System.Array.ConvertAll(items, Rig.Shown));
        // The description text fills in after a later frame, so the test waits for it.
        Host.RunUntil(() => Rig.Shown(description) != "");
        Assert.Equal("Play with overpowered strength.", Rig.Shown(description));
    }

    [Fact]
    public void ListsWrapBothWaysAndWriteTheirSettings()
    {
        Rig.Start();
        Rig.Wait(GameConfig.instance.Load());
        // One list entry per Language, with the value's name as its text.
        var languages = System.Array.ConvertAll(System.Enum.GetValues<Language>(), l => new ConfigLanguage.LanguageList { language = l, text = l.ToString() });
        ConfigLanguage language = Item<ConfigLanguage>("list", languages);
        // Two left nudges from the loaded language reach KO, and one right nudge then reaches JP.
        Nudge(-1f, 2);
        Assert.Equal(Language.KO, GameConfig.instance.language.Value);
        Nudge(1f);
        Assert.Equal(Language.JP, GameConfig.instance.language.Value);
        Assert.Equal("JP", Rig.Shown(language));
        language.enabled = false;

        ConfigVSync vSync = Item<ConfigVSync>("texts", new[] { "OFF", "ON" }, "keys", new[] { "MaxFrame_Limited", "MaxFrame_Unlimited" });
        DescriptionText description = null;
        Host.Build(() => description = Rig.Description());
        vSync.SetDescriptionKey(description);
        // The right nudge lands on the OFF entry and sets vSyncCount to 0.
        Nudge(1f);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal("OFF", Rig.Shown(vSync));
    }

    [Fact]
    public void FrameRateStepsToAndFromUnlimited()
    {
        Rig.Start();
        // The limit range is 30 to 31. From 31, right gives unlimited (-1), and a further right
        // stays at -1. Three lefts go unlimited, 31, 30, then stay at 30, shown as "30fps".
        Application.targetFrameRate = 31;
        DescriptionText description = null;
        Host.Build(() => description = Rig.Description());
        ConfigTargetFrameRate item = Item<ConfigTargetFrameRate>("limit", new Vector2Int(30, 31));
        item.SetDescriptionKey(description);

        Nudge(1f);
        Assert.Equal(-1, Application.targetFrameRate);
        Assert.Equal("UNLIMITED", Rig.Shown(item));
        Nudge(1f);
        Assert.Equal(-1, Application.targetFrameRate);
        Nudge(-1f, 3);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal("30fps", Rig.Shown(item));
    }

    [Fact]
    public void ScreenModeAndResolutionFollowTheLists()
    {
        Rig.Start();
        Screen.SetResolution(1280, 720, FullScreenMode.Windowed);
        // The windowed list below holds 1280x720 and 1920x1080, so one right nudge from 1280x720
        // picks 1920x1080.
        Screen.resolutions = new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 1200, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        DescriptionText description = null;
        Host.Build(() => description = Rig.Description());
        ConfigVSync vSync = Item<ConfigVSync>("texts", new[] { "OFF", "ON" }, "keys", new[] { "MaxFrame_Limited", "MaxFrame_Unlimited" });
        ConfigResolution resolution = Item<ConfigResolution>("configVSync", vSync,
            "windowedResolutions", new System.Collections.Generic.List<Vector2Int> { new(1280, 720), new(1920, 1080) });
        // vSync is disabled so the nudge moves only the resolution item.
        vSync.enabled = false;
        Nudge(1f);
        Assert.Equal(1920, Screen.width);
        resolution.enabled = false;

        // The entry type is a private nested type, so the two entries (Windowed and
        // ExclusiveFullScreen) are built by reflection.
        var modes = System.Array.CreateInstance(typeof(ConfigFullScreenMode).GetNestedType("CFullScreenMode", System.Reflection.BindingFlags.NonPublic), 2);
        foreach ((int i, FullScreenMode m) in new[] { (0, FullScreenMode.Windowed), (1, FullScreenMode.ExclusiveFullScreen) })
        {
            object entry = System.Activator.CreateInstance(modes.GetType().GetElementType());
            Host.Set(entry, "fullScreenMode", m);
            Host.Set(entry, "text", m.ToString());
            Host.Set(entry, "key", "OnInactive_Run");
            modes.SetValue(entry, i);
        }
        ConfigFullScreenMode mode = Item<ConfigFullScreenMode>("configResolution", resolution, "fullScreenModes", modes);
        mode.SetDescriptionKey(description);
        // The right nudge selects exclusive full screen, and the resolution item then shows an
        // entry from Screen.resolutions with its refresh rate.
        Nudge(1f);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal("1920x1080@60Hz", Rig.Shown(resolution));
    }

    [Fact]
    public void SliderClampsSilentlyAndRepeatsWhileHeld()
    {
        Rig.Start();
        CriAtom.SetCategoryVolume("SE", 1f);
        // SE starts at the top of the 0 to 1 clamp. Right stays at 1 and plays no sound, while
        // left moves by the offset to 0.9 and plays one sound.
        ConfigSound sound = Item<ConfigSound>("categoryName", "SE", "clamp", new Vector2(0f, 1f), "offset", 0.1f);
        int sounds = Sounds();
        Nudge(1f);
        Assert.Equal(1f, CriAtom.GetCategoryVolume("SE"));
        Assert.Equal(sounds, Sounds());
        Nudge(-1f);
        Assert.Equal(0.9f, CriAtom.GetCategoryVolume("SE"), 5);
        Assert.Equal(sounds + 1, Sounds());
        sound.enabled = false;

        GameConfig.instance.displayScale.Value = 1f;
        // Holding right from 1.0 moves by 0.01 on the press (1.01 by 0.44 seconds). The held axis
        // then repeats: 1.02 by 0.5 seconds and 1.04 by 0.62 seconds.
        Item<ConfigDisplayScale>("clamp", new Vector2(0f, 2f), "offset", 0.01f);
        Host.Step();
        Host.Axis("Horizontal", 1f);
        Host.Seconds(0.44f);
        Assert.Equal(1.01f, GameConfig.instance.displayScale.Value, 5);
        Host.Seconds(0.06f);
        Assert.Equal(1.02f, GameConfig.instance.displayScale.Value, 5);
        Host.Seconds(0.12f);
        Assert.Equal(1.04f, GameConfig.instance.displayScale.Value, 5);
    }

    [Fact]
    public void DescriptionFillsArgumentsInTheChosenLanguage()
    {
        string folder = Rig.Start();
        Directory.CreateDirectory(Path.Combine(folder, "Localization", "Test"));
        // Each line reads like "Key,EN {} and {}{br}end", with the braces doubled because of the
        // interpolated string. The arguments fill the {} slots in order and {br} becomes a
        // newline.
        foreach (Language language in System.Enum.GetValues<Language>())
            File.WriteAllText(Path.Combine(folder, "Localization", "Test", $"Test_{language}.lct"), $"Key,{language} {{}} and {{}}{{br}}end\n");
        GameConfig.instance.language.Value = Language.EN;
        DescriptionText description = null;
        Host.Build(() => description = Rig.Description("Test"));
        description.SetKey("Key", new[] { "A", "B" });
        // The EN font is held once while EN is shown. Switching to KO releases it, and destroying
        // the text releases KO.
        Assert.True(Host.RunUntil(() => Rig.Shown(description) == "EN A and B\nend" && Host.References("FontEN") == 1));

        GameConfig.instance.language.Value = Language.KO;
        Assert.True(Host.RunUntil(() => Rig.Shown(description) == "KO A and B\nend"));
        Assert.Equal("FontKO", description.GetComponent<UnityEngine.UI.Text>().font.name);
        Assert.Equal(0, Host.References("FontEN"));
        Object.Destroy(description.gameObject);
        Host.Step();
        Assert.Equal(0, Host.References("FontKO"));
    }
}
