/*
 * Checks title, menu, canvas, gallery, record and statistics screens by driving them with
 * simulated axes, button presses and loaded catalog entries. Each test builds its objects, steps
 * the host until a condition holds or a time passes, and then reads shown text, image sprites,
 * alpha values and statistics. Move gives one discrete axis press. Selected reads which menu item
 * is active from the enabled flags of the items. GameObjectNamed finds objects created at the
 * scene root. Scene changes and canvas openings go through Host.Catalog entries, and the tests
 * check their reference counts after screens close.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Holds the axis for one frame and releases it for one, so each call counts as exactly one
    /// press.
    /// </summary>
    private static void Move(string axis, float value)
    {
        Host.Axis(axis, value);
        Host.Step();
        Host.Axis(axis, 0f);
        Host.Step();
    }

    /// <summary>
    /// Returns the index of the only child whose MenuItemScript is enabled, -1 when none is and -2
    /// when more than one is. With children enabled at 1 and 2, it sets 1 and then -2, and stays at
    /// -2 from then on.
    /// </summary>
    private static int Selected(Menu menu)
    {
        int selected = -1;
        for (int i = 0; i < menu.transform.childCount; i++)
        {
            if (menu.transform.GetChild(i).GetComponent<MenuItemScript>().enabled)
                selected = selected == -1 ? i : -2;
        }
        return selected;
    }

    [Fact]
    public void TitleBlinksAnimatesAndStartsOnFireOnceLoaded()
    {
        Rig.Start();
        // The catalog needs MainMenu so that the second Fire press can load it.
        Rig.Catalog("MainMenu");
        Application.version = "1.2";
        Application.companyName = "Mine";
        TextMeshProUGUI prompt = null;
        RectTransform logo = null;
        Host.Catalog("Title", (Action)(() =>
        {
            prompt = Rig.Tmp(null, "Prompt");
            Rig.Add<PressToStartText>(prompt.gameObject, "text", prompt, "blinkTimeScale", new[] { 1f, 4f }, "blinkCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            logo = (RectTransform)Rig.Go("Logo", null, true).transform;
            Rig.Add<TitleAnimation>(logo.gameObject, "_transform", logo, "scaleRatio", 1f, "animationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "speed", 1f);
            Rig.Add<TitleCGAnimation>(logo.gameObject, "_transform", logo, "moveRatio", 2f, "animationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f), "speed", 1f);
            Rig.Go("Version", null, true).AddComponent<Text>().gameObject.AddComponent<DisplayApplicationVersion>();
        }));
        AddressableSceneManager.instance.ChangeScene("Title");
        // Waits for the title to finish loading and for time scale to return to 1 before it checks
        // the blink.
        Assert.True(Host.RunUntil(() => prompt != null && Time.timeScale == 1f));
        Host.Step(5);
        Assert.InRange(prompt.color.a, 0.05f, 0.2f);
        Host.Press("Fire");
        // The first Fire press is expected to leave the game on Title while the logo animation
        // plays.
        Host.Step();
        Assert.Equal("Title", Rig.ActiveScene);

        // With scaleRatio 1 the logo peaks near double scale, and with moveRatio 2 it rises to
        // about y 2. Within 0.1 s it settles back near scale 1.
        Assert.True(Host.RunUntil(() => logo.localScale.x > 1.95f));
        Assert.InRange(logo.localPosition.y, 1.9f, 2f);
        Host.Seconds(0.1f);
        Assert.InRange(logo.localScale.x, 1f, 1.1f);
        // The version text combines Application.version and companyName set above.
        Assert.Equal("ver. 1.2 © Mine", Rig.Shown(GameObjectNamed("Version")));
        Host.Press("Fire");
        // Only the second Fire press leaves for MainMenu.
        Assert.True(Host.RunUntil(() => Rig.ActiveScene == "MainMenu"));
    }

    /// <summary>
    /// Searches only the root objects of the active scene and returns null when no root has that
    /// name.
    /// </summary>
    private static Transform GameObjectNamed(string name) =>
        Array.Find(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == name)?.transform;

    [Fact]
    public void MenuMovesOnePerPressWrapsAndSubmitsTheSelectedItem()
    {
        Rig.Start();
        Menu menu = null;
        // Three items are built, and the menu starts on item 1.
        Host.Build(() => menu = Rig.Menu<Menu>(null, 3, "first", 1));
        menu.SetEnable(true);
        Host.Step();
        Assert.Equal(1, Selected(menu));

        Host.Axis("Vertical", 1f);
        // Holding up for five frames still moves one item, from 1 to 0.
        Host.Step(5);
        Host.Axis("Vertical", 0f);
        Host.Step();
        Assert.Equal(0, Selected(menu));
        // Up from item 0 wraps to item 2, and down from item 2 wraps back to 0.
        Move("Vertical", 1f);
        Assert.Equal(2, Selected(menu));
        Move("Vertical", -1f);
        Assert.Equal(0, Selected(menu));
        Rig.Near(Vector3.zero, GameObjectNamed("Selector").position);

        Move("Vertical", -1f);
        // One step down selects item 1, and Fire is expected to submit it to the Probe. The
        // selector is then expected to follow the item to y -10.
        Host.Press("Fire");
        Host.Step(2);
        Assert.Equal(1, menu.GetComponent<Probe>().hit);
        Rig.Near(new Vector3(0, -10, 0), GameObjectNamed("Selector").position);
    }

    [Fact]
    public void MatrixMenuStartsFromFirstAndMovesOnTheGrid()
    {
        Rig.Start();
        MatrixMenu menu = null;
        // Rows of 3 and 2 items lay out indices 0 to 2 over 3 and 4, and the menu starts on item
        // 4.
        Host.Build(() => menu = Rig.Menu<MatrixMenu>(null, 5, "first", 4, "columns", new[] { 3, 2 }));
        menu.SetEnable(true);
        Host.Step();
        Assert.Equal(4, Selected(menu));
        Move("Horizontal", 1f);
        // Right from item 4 wraps within its two-item row to item 3, and left wraps back.
        Assert.Equal(3, Selected(menu));
        Move("Horizontal", -1f);
        Assert.Equal(4, Selected(menu));
        Move("Vertical", 1f);
        // Up from item 4, the second of its row, lands on item 1. Left then gives 0, and down from
        // 0 gives 3.
        Assert.Equal(1, Selected(menu));
        Move("Horizontal", -1f);
        Assert.Equal(0, Selected(menu));
        Move("Vertical", -1f);
        Assert.Equal(3, Selected(menu));
    }

    [Fact]
    public void CanvasOpensChildAndComesBackWhenItCloses()
    {
        string folder = Rig.Start();
        // The temporary kill count is expected to be merged into KillCount when the main canvas is
        // built, and a stats save file to exist 0.2 s later.
        StatisticsCounter.instance.AddValue("TempKillCount", 2);
        Host.Catalog("Child", Host.Prefab(() => Rig.Canvas<BaseCanvas>("Child").gameObject));
        MainMenuCanvas main = null;
        Host.Build(() => main = Rig.Canvas<MainMenuCanvas>("Main"));
        Assert.Equal("2", StatisticsCounter.instance.GetValue("KillCount"));
        Host.Seconds(0.2f);
        Assert.True(File.Exists(Path.Combine(folder, "Save", "statsA.stt")));
        CanvasGroup group = main.GetComponent<CanvasGroup>();
        Assert.Equal(1f, group.alpha);

        main.CallCanvas("Child");
        Assert.True(Host.RunUntil(() => GameObjectNamed("Child(Clone)") != null));
        // Opening the child hides the main canvas and holds one reference to the Child asset.
        Assert.Equal(0f, group.alpha);
        Assert.Equal(1, Host.References("Child"));
        Host.Seconds(0.2f);
        Host.Press("Cancel");
        // Cancel closes the child, restores the main canvas, destroys the clone and releases the
        // reference.
        Assert.True(Host.RunUntil(() => group.alpha == 1f));
        Assert.Null(GameObjectNamed("Child(Clone)"));
        Assert.Equal(0, Host.References("Child"));

        Host.Seconds(0.2f);
        // Rig.Catalog is called again before Quit, which is expected to end with the host
        // quitting.
        Rig.Catalog();
        main.Quit();
        Assert.True(Host.RunUntil(() => Host.quit));
    }

    /// <summary>
    /// Builds one gallery item from requirement tuples. Float requirements format their target as
    /// minutes and seconds, and all others use two digits. isAnd decides whether all or any
    /// requirements must hold.
    /// </summary>
    private static GalleryMenuItem GalleryItem(GalleryCanvas canvas, Sprite locked, Sprite[] unlocked, bool isAnd, params (string stat, string target, GalleryMenuItem.Type type, Mine.Compare.Compare compare)[] requires)
    {
        GameObject go = Rig.Go("Gallery", canvas.transform, true);
        var list = Array.ConvertAll(requires, r => new GalleryMenuItem.Require { statKey = r.stat, target = r.target, type = r.type, compare = r.compare, replaceFormat = r.type == GalleryMenuItem.Type.Float ? @"mm\:ss" : "00" });
        return Rig.Add<GalleryMenuItem>(go, "galleryCanvas", canvas, "unlocked", unlocked, "locked", locked, "thumb", go.AddComponent<Image>(),
            "requires", list, "isAnd", isAnd, "replaceLocale", true, "lockedDescriptionKey", "Locked", "descriptionKey", "Open");
    }

    [Fact]
    public void GalleryUnlocksByRequirementsAndShowsPicturesForTheCostume()
    {
        string folder = Rig.Start();
        Directory.CreateDirectory(Path.Combine(folder, "Localization", "G"));
        // Every language file maps Locked to a text with two placeholders and Open to a plain
        // text.
        foreach (Mine.Localization.Language language in Enum.GetValues<Mine.Localization.Language>())
            File.WriteAllText(Path.Combine(folder, "Localization", "G", $"G_{language}.lct"), "Locked,need {} kills in {}\nOpen,open\n");
        StatisticsCounter.instance.SetValue("KillCount", 5);
        StatisticsCounter.instance.SetValue("PlayTime", 90);
        Sprite locked = Host.Blank<Sprite>("locked");
        Sprite[] unlocked = { Host.Blank<Sprite>("A"), Host.Blank<Sprite>("B") };
        Host.Catalog("CGA", Host.Blank<Sprite>("CGA"));
        Host.Catalog("CGB", Host.Blank<Sprite>("CGB"));
        // With KillCount 5 and PlayTime 90, kills holds and time fails. equal needs a
        // GalleryUnlocked flag that is never set.
        var (kills, time, equal) = (("KillCount", "5", GalleryMenuItem.Type.Int, Mine.Compare.Compare.OrMore),
            ("PlayTime", "60", GalleryMenuItem.Type.Float, Mine.Compare.Compare.OrLess), ("GalleryUnlocked", "true", GalleryMenuItem.Type.Bool, Mine.Compare.Compare.Equal));
        GalleryCanvas canvas = null;
        GalleryMenuItem[] items = null;
        DescriptionText description = null;
        Host.Build(() =>
        {
            canvas = Rig.Canvas<GalleryCanvas>("Gallery", "cg", Rig.Go("CG", null, true).AddComponent<Image>());
            description = Rig.Description("G");
            items = new[]
            {
                GalleryItem(canvas, locked, unlocked, true, kills),
                GalleryItem(canvas, locked, unlocked, true, kills, time),
                GalleryItem(canvas, locked, unlocked, false, time, equal),
                GalleryItem(canvas, locked, unlocked, false, kills, time),
            };
        });
        // Item 0 (kills) and item 3 (kills or time) unlock. Item 1 (kills and time) and item 2
        // (time or equal) stay locked.
        Assert.Equal(new[] { "A", "locked", "locked", "A" }, Array.ConvertAll(items, i => i.GetComponent<Image>().sprite.name));
        items[1].SetDescriptionKey(description);
        // The locked text fills its placeholders with target 5 as 05 and target 60 as 01:00.
        Assert.True(Host.RunUntil(() => Rig.Shown(description) == "need 05 kills in 01:00"));

        Host.Seconds(0.2f);
        // Toggling the costume switches unlocked items to the second sprite, and the CG then loads
        // CGB.
        canvas.ToggleCostume();
        Assert.Equal("B", items[3].GetComponent<Image>().sprite.name);
        canvas.LoadCG("CG");
        Image cg = GameObjectNamed("CG").GetComponent<Image>();
        Assert.True(Host.RunUntil(() => cg.sprite != null && cg.color.a == 1f));
        Assert.Equal("CGB", cg.sprite.name);
        Host.Press("Fire");
        Assert.True(Host.RunUntil(() => cg.sprite == null));
        // Closing the CG with Fire clears the image and releases its CGB reference.
        Assert.Equal(0, Host.References("CGB"));
    }

    [Fact]
    public void RecordScreenShowsTheLevelTotalAndComesBack()
    {
        Rig.Start();
        // Today's settings differ from the record's; the screen counts the record's penalties.
        GameConfig.instance.spirit.Value = false;
        GameConfig.instance.mute.Value = false;
        // All record keys carry the prefix 1, matching the record index that ShowResult receives
        // below.
        foreach ((string key, string value) in new[] { ("1ClearTime", "75.25"), ("1ContinueCount", "2"), ("1AlertCount", "1"), ("1Difficulty", "CASUAL"), ("1Special", " SPIRIT  MUTE ") })
            StatisticsCounter.instance.SetValue(key, value);
        var threshold = ScriptableObject.CreateInstance<ScoreThresholdAsset>();
        (threshold.addTimePerContinue, threshold.addTimePerDetected, threshold.addTimePerDifficulty, threshold.addTimePerPenalty) = (10f, 20f, 30f, 40f);
        GameObject prefab = Host.Prefab(() =>
        {
            GameObject root = Rig.Go("Result", null, true);
            Transform t = root.transform;
            var items = Array.ConvertAll(new[] { "ClearTime", "ContinueCount", "AlertCount" }, key => new ResultRecordCanvas.ResultItem { statsKey = key, value = Rig.Tmp(t, key), nextValue = Rig.Tmp(t, key + "+") });
            Rig.Add<ResultRecordCanvas>(root, "canvasGroup", root.AddComponent<CanvasGroup>(), "fadeTime", 0.1f, "levelText", Rig.Tmp(t, "Level"), "difficulty", Rig.Tmp(t),
                "difficultyScoreText", Rig.Tmp(t, "Difficulty+"), "items", items, "special", Rig.Tmp(t), "specialScoreText", Rig.Tmp(t, "Special+"), "totalRankText", Rig.Tmp(t, "Total"));
            return root;
        });
        RecordSelectCanvas select = null;
        Host.Build(() => select = Rig.Canvas<RecordSelectCanvas>("Records", "resultRecordCanvas", prefab, "scoreThresholds", new[] { threshold, threshold }));
        Host.Seconds(0.2f);
        MenuItemScript item = select.GetComponentInChildren<MenuItemScript>();
        var submit = new UnityEngine.Events.UnityEvent();
        // The menu item's submit event calls ShowResult with 1, so Fire opens record 1.
        Host.AddPersistentCall(submit, select, "ShowResult", 1);
        Host.Set(item, "submitEvent", submit);
        Host.Press("Fire");
                // Waits until the result clone has faded fully in.
                Assert.True(Host.RunUntil(() => GameObjectNamed("Result(Clone)")?.GetComponent<CanvasGroup>().alpha == 1f));

        Transform result = GameObjectNamed("Result(Clone)");
        Assert.Equal("LEVEL B", Rig.Shown(result.Find("Level")));
        // Two continues give 20 and two specials give 80. The total is 75.25 + 20 + 20 (one alert)
        // + 30 (difficulty) + 80 = 225.25, shown as 03:45.250.
        Assert.Equal("00:00;20.000", Rig.Shown(result.Find("ContinueCount+")));
        Assert.Equal("00:01;20.000", Rig.Shown(result.Find("Special+")));
        Assert.Equal("TOTAL: 00:03;45.250", Rig.Shown(result.Find("Total")));
        Assert.Equal(0f, select.GetComponent<CanvasGroup>().alpha);
        Host.Press("Cancel");
        // Cancel is expected to fade the record list back in and leave the result hidden.
        Assert.True(Host.RunUntil(() => select.GetComponent<CanvasGroup>().alpha == 1f));
        Assert.Equal(0f, result.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void PlayDataBadgesAndDeletersReadTheStatistics()
    {
        Rig.Start();
        StatisticsCounter.instance.SetValue("KillCount", 10);
        StatisticsCounter.instance.SetValue("PlayTime", 3725.5f);
        StatisticsCounter.instance.SetValue("1NokillNoalertCASUAL", true);
        StatisticsCounter.instance.SetValue("1Difficulty", "CASUAL");
        Sprite[] sprites = { Host.Blank<Sprite>("clear"), Host.Blank<Sprite>("casual"), Host.Blank<Sprite>("maniac") };
        GameObject deleted = null, kept = null;
        var values = new TextMeshProUGUI[4];
        Image badge = null, clear = null, notCleared = null;
        Host.Build(() =>
        {
            // PlayTime 3725.5 is 1 h 2 min 5.5 s. The mm format starts from minutes and the hh
            // format from hours.
            foreach ((int i, string key, PlayDataValue.statType type, string format) in new[] { (0, "KillCount", PlayDataValue.statType.Int, "000"),
                (1, "PlayTime", PlayDataValue.statType.Time, "mm"), (2, "PlayTime", PlayDataValue.statType.Time, "hh"), (3, "1NokillNoalertCASUAL", PlayDataValue.statType.Bool, "") })
            {
                values[i] = Rig.Tmp(null);
                Rig.Add<PlayDataValue>(values[i].gameObject, "value", values[i], "key", key, "type", type, "format", format);
            }
            badge = Rig.Go("Badge", null, true).AddComponent<Image>();
            Rig.Add<Badge>(badge.gameObject, "statsKey", "KillCount", "badgeImage", badge);
            clear = Rig.Go("Clear1", null, true).AddComponent<Image>();
            Rig.Add<ClearBadge>(clear.gameObject, "badge", clear, "sprites", sprites, "levelNum", 1);
            notCleared = Rig.Go("Clear2", null, true).AddComponent<Image>();
            Rig.Add<ClearBadge>(notCleared.gameObject, "badge", notCleared, "sprites", sprites, "levelNum", 2);
            deleted = Rig.Add<ConditionalDeleter>(Rig.Go("A"), "compareType", ConditionalDeleter.Compare.OrLess, "stat", "KillCount", "compare", "9").gameObject;
            kept = Rig.Add<ConditionalDeleter>(Rig.Go("B"), "compareType", ConditionalDeleter.Compare.OrMore, "stat", "KillCount", "compare", "9").gameObject;
        });
        Host.Step();

        Assert.Equal(new[] { "010", "02;05.500", "01:02;05.500", "True" }, Array.ConvertAll(values, Rig.Shown));
        Assert.Equal(5f, badge.color.a);
        // Level 1 has a no-kill, no-alert casual clear and shows the casual sprite. Level 2 has no
        // record and stays invisible.
        Assert.Equal("casual", clear.sprite.name);
        Assert.Equal(0f, notCleared.color.a);
        // The comparison uses Unity's == so that a destroyed object counts as null. The OrLess
        // deleter is expected to be removed and the OrMore one kept.
        Assert.True(deleted == null);
        Assert.True(kept != null);
    }

    [Fact]
    public void CanvasesBindTheCamerasAgainAfterEachLoad()
    {
        Rig.Start();
        Host.Catalog("Level", (Action)(() =>
        {
            Rig.Go("Main").AddComponent<Camera>().gameObject.tag = "MainCamera";
            Rig.Go("Back").AddComponent<Camera>().gameObject.tag = "BackgroundCamera";
        }));
        Rig.Catalog();
        Canvas main = null, back = null;
        Host.Build(() =>
        {
            Rig.Go("Back0").AddComponent<Camera>().gameObject.tag = "BackgroundCamera";
            main = Rig.Go("C1").AddComponent<Canvas>();
            main.gameObject.AddComponent<AttachMainCamera>();
            back = Rig.Go("C2").AddComponent<Canvas>();
            back.gameObject.AddComponent<AttachBackgroundCamera>();
        });
        // Before any load there is no MainCamera, while the background canvas binds Back0 at once.
        Assert.Null(main.worldCamera);
        Assert.Equal("Back0", back.worldCamera.name);

        AddressableSceneManager.instance.ChangeScene("Level");
        // After Level loads, the main canvas is expected to bind that scene's Main camera.
        Assert.True(Host.RunUntil(() => main.worldCamera != null));
        Assert.Equal("Main", main.worldCamera.name);
    }
}
