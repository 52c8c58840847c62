/*
 * Drives a level through its game flow: start, checkpoints, pause, speed-up, game over, game clear
 * and the ending. Each test builds the level's objects with Rig and Host, then checks timers, time
 * scale, statistics and the canvases that appear. Flow builds the part every test shares: the
 * level from Rig.Level, catalog sprites and prefabs, two fades, a timer with winds, and the
 * GameMaster. It also counts onGameStart, so Load can wait for a new start. Tests raise
 * GameEventAsset events or press inputs through Host, advance with Host.Seconds and Host.Step, and
 * find objects with Root.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

public class FlowTests
{
    /// <summary>A level with its GameMaster, fades, timer, game-over and game-clear canvases.</summary>
    private sealed class Flow
    {
        public readonly Rig.Level level;
        public GameMaster master;
        public Timer timer;
        public CanvasGroup white;
        /// <summary>
        /// Incremented on each onGameStart. Load and the tests compare it with an earlier value to
        /// know that a start or restart has happened.
        /// </summary>
        public int started;

        public Flow(bool spawnPlayer = true)
        {
            level = new Rig.Level(spawnPlayer);
            GameEventAsset events = level.events;
            // The defeat pictures must be in the catalog under these names, because the game-over
            // test expects them on the canvas and counts Defeat_1A's references.
            foreach (string sprite in new[] { "Defeat_1A", "Defeat_5A", "Defeat_1B", "Defeat_5B" })
                Host.Catalog(sprite, Host.Blank<Sprite>(sprite));
            GameObject cg = Host.Prefab(() =>
            {
                GameObject go = Rig.Go("CG", null, true);
                go.AddComponent<Canvas>();
                GameObject menu = Host.Prefab(() => Rig.Canvas<GameOverMenuCanvas>("GameOverMenu", "_gameEvent", events).gameObject);
                // The picture and its Wait image both fade over 0.1 s, which is why the game-over
                // test waits 0.2 s before expecting the Wait image to be clear.
                return Rig.Add<GameOverCGCanvas>(go, "_gameEvent", events, "cg", go.AddComponent<Image>(), "wait", Rig.Go("Wait", go.transform, true).AddComponent<Image>(),
                    "fadeWaitOnDefeat", 0.1f, "fadeWaitOnGiveup", 0.1f, "gameOverMenu", menu).gameObject;
            });
            GameObject clear = Host.Prefab(() =>
            {
                GameObject go = Rig.Go("Clear", null, true);
                Transform t = go.transform;
                // Three result rows keyed by statistics name, the first with an empty key. Each
                // row gets a Value and a Next text under the canvas.
                var items = Array.ConvertAll(new[] { "", "TempContinueCount", "TempAlertCount" }, key => new GameClearCanvas.ResultItem { statsKey = key, value = Rig.Tmp(t, "Value" + key), nextValue = Rig.Tmp(t, "Next" + key) });
                return Rig.Add<GameClearCanvas>(go, "finishText", Rig.Tmp(t), "canvasGroup", go.AddComponent<CanvasGroup>(), "fadeTime", 0.1f, "difficulty", Rig.Tmp(t, "Difficulty"),
                    "difficultyScoreText", Rig.Tmp(t), "items", items, "special", Rig.Tmp(t, "Special"), "specialScoreText", Rig.Tmp(t), "totalRankText", Rig.Tmp(t, "Total"),
                    "badge", go.AddComponent<Image>(), "badgeSprites", new[] { Host.Blank<Sprite>("cleared"), Host.Blank<Sprite>("casual"), Host.Blank<Sprite>("maniac") },
                    "badgeColors", new Color[3], "badgeText", Rig.Tmp(t, "Badge")).gameObject;
            });
            // The four additions are distinct so the game-clear test can tell which were applied.
            // Its expected total adds 20, 30 and 40 once each, and no 10, since there were no
            // continues.
            var threshold = ScriptableObject.CreateInstance<ScoreThresholdAsset>();
            (threshold.addTimePerContinue, threshold.addTimePerDetected, threshold.addTimePerDifficulty, threshold.addTimePerPenalty) = (10f, 20f, 30f, 40f);
            Host.Build(() =>
            {
                WhiteFade Fade(string name)
                {
                    GameObject go = Rig.Go(name, null, true);
                    return Rig.Add<WhiteFade>(go, "fade", go.AddComponent<CanvasGroup>(), "fadeTime", 0.1f, "fadeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
                }
                GameObject clock = Rig.Go("Timer", null, true);
                clock.tag = "Timer";
                timer = Rig.Add<Timer>(clock, "text", Rig.Tmp(clock.transform));
                GameObject winds = Rig.Go("Winds", clock.transform, true);
                // Three hidden wind images. The speed-up test expects the second one to be shown
                // two frames after the winds start, with timeBlink at 0.05.
                for (int i = 0; i < 3; i++)
                    Rig.Go("Wind", winds.transform, true).AddComponent<Image>().enabled = false;
                Rig.Add<FastWinds>(winds, "speed", 1f, "timeBlink", 0.05f);
                WhiteFade whiteFade = Fade("White");
                white = whiteFade.GetComponent<CanvasGroup>();
                // Delays are short (0.2 s start, 0.1 s waits) so tests can pass them with
                // Host.Seconds. The game-clear test reads timeScaleOnGameClear 0.5 back one frame
                // after onGameClear.
                master = Rig.Add<GameMaster>(level.master, "guiCanvas", Fade("Gui"), "whiteFade", whiteFade, "levelText", Rig.Tmp(null, "LevelText"), "scoreThreshold", threshold,
                    "delayGameStart", 0.2f, "timeScaleOnGameClear", 0.5f, "timeSlow", 0.2f, "waitDisplayGameClearCanvas", 0.1f, "waitDisplayGameoverCGCanvas", 0.1f,
                    "_gameEvent", events, "timer", timer, "gameoverCGCanvas", cg, "gameClearCanvas", clear);
            });
            events.onGameStart += () => started++;
        }

        /// <summary>Reloads the level as a retry does, or loads the named scene, until the game has started again.</summary>
        public void Load(string scene = null)
        {
            // ChangeScene and DummyLoad return false while a change is under way, so the call is
            // repeated each frame until one is accepted. Only then is a new onGameStart awaited.
            int before = started;
            Assert.True(Host.RunUntil(() => scene == null ? AddressableSceneManager.instance.DummyLoad() : AddressableSceneManager.instance.ChangeScene(scene)));
            Assert.True(Host.RunUntil(() => started > before));
        }
    }

    /// <summary>
    /// Searches only the active scene's roots, so objects in scene 0 or in another open scene give
    /// null.
    /// </summary>
    private static Transform Root(string name) =>
        UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().FirstOrDefault(g => g.name == name)?.transform;

    [Fact]
    public void LevelStartsAfterItsFadeAndCountsContinuesOnlyAfterAGameOver()
    {
        Rig.Start();
        var flow = new Flow();
        Assert.Equal("LEVEL A", Rig.Shown(Root("LevelText")));
        flow.Load();
        // After the reload the start cue is StartLevel, the white fade is clear, and no continue
        // has been counted yet.
        Assert.Equal("StartLevel", Rig.MenuSound().cueName);
        Assert.Equal(0f, flow.white.alpha);
        Assert.Equal("0", StatisticsCounter.instance.GetValue("TempContinueCount"));
        Host.Seconds(1f);
        Assert.Equal(1f, flow.timer.GetTime(), 2);
        // One second in, the timer's child text should read like 00;01.000; the seconds digit may
        // be 0 or 1 to allow for frame timing.
        Assert.Matches(@"^00;0[01]\.\d{3}$", Rig.Shown(flow.timer.transform.GetChild(0)));

        flow.level.events.onPlayerDowned();
        Host.Seconds(0.5f);
        // Half a second after onPlayerDowned the timer still reads about 1, so it is expected to
        // stop when the player goes down.
        Assert.Equal(1f, flow.timer.GetTime(), 1);
        flow.level.events.onPlayerDetected();
        // A detection followed by a retry counts one continue. DownedCount keeps the earlier down,
        // and TempPlayTime covers the 1.5 s played plus load time.
        flow.Load();
        Assert.Equal("1", StatisticsCounter.instance.GetValue("TempContinueCount"));
        Assert.Equal("1", StatisticsCounter.instance.GetValue("DownedCount"));
        Assert.InRange(float.Parse(StatisticsCounter.instance.GetValue("TempPlayTime")), 1.5f, 3f);
    }

    /// <summary>
    /// Builds a Room root with the given acid density, a child named by area, and under that a
    /// Checkpoint at position. The CheckPoint is returned so tests can trigger it.
    /// </summary>
    private static CheckPoint Room(string area, float acid, Vector3 position)
    {
        Room room = Rig.Go("Room").AddComponent<Room>();
        room.acidDensity = acid;
        Transform point = Rig.Go("Checkpoint", Rig.Go(area, room.transform).transform).transform;
        point.position = position;
        return point.gameObject.AddComponent<CheckPoint>();
    }

    /// <summary>The level's AreaManager, which spawns the player at its start place; call inside a build.</summary>
    private static void Area(Flow flow, Camera camera, Collider range)
    {
        Transform start = Rig.Go("Start").transform;
        // The player is expected to spawn here, at (1, 0, 1), before any checkpoint is touched.
        start.position = new Vector3(1f, 0f, 1f);
        GameObject manager = Rig.Go("AreaManager");
        manager.tag = "AreaManager";
        Rig.Add<AreaManager>(manager, "_gameEvent", flow.level.events, "_acidManager", flow.level.acid, "_camera", camera, "areaCollider", range,
            "areaOffset", new Vector3(20f, 0f, 10f), "startPosition", start, "player", flow.level.playerPrefab, "moveCameraTime", 0.1f, "moveCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
    }

    [Fact]
    public void CheckpointsPanTheCameraSetTheAcidAndHoldTheRetryPlace()
    {
        Rig.Start();
        // The level spawns no player of its own, so the one AreaManager spawns is the only player.
        var flow = new Flow(false);
        Camera camera = null;
        Collider range = null;
        CheckPoint[] points = null;
        Host.Build(() =>
        {
            camera = Rig.Go("Camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 10f, 0f);
            range = Rig.Go("Range").AddComponent<BoxCollider>();
            Area(flow, camera, range);
            // Checkpoints at (20,0,0), (40,0,10) and (0,0,10), in rooms with acid 30, 40 and 50.
            points = new[] { Room("Area1/0", 30f, new Vector3(20f, 0f, 0f)), Room("Area2/1", 40f, new Vector3(40f, 0f, 10f)), Room("Area0/1", 50f, new Vector3(0f, 0f, 10f)) };
        });
        Transform player = Root("AreaManager").Find("Player(Clone)");
        Rig.Near(new Vector3(1f, 0f, 1f), player.position);
        // The area collider is expected to stay off until the game has started after a reload.
        Assert.False(range.enabled);
        flow.Load();
        Assert.True(range.enabled);
        int pauses = 0, exits = 0;
        flow.level.events.onPause += () => pauses++;
        points[0].transform.root.GetComponent<Room>().onRoomExit += () => exits++;

        Collider touch = player.GetComponent<Collider>();
        points[0].SendMessage("OnTriggerEnter", touch);
        // Touching a checkpoint is expected to stop time while the camera pans (0.1 s). After 0.2
        // s the camera is over the checkpoint at its own height of 10. Time runs again, the acid
        // target is the room's 30, and onPause was raised once.
        Assert.Equal(0f, Time.timeScale);
        Host.Seconds(0.2f);
        Rig.Near(new Vector3(20f, 10f, 0f), camera.transform.position);
        Assert.Equal((1f, 30f, 1), (Time.timeScale, flow.level.acid.targetAcidDensity, pauses));
        points[0].SendMessage("OnTriggerEnter", touch);
        // Touching the same checkpoint again must neither pause time nor raise onPause.
        Assert.Equal((1f, 1), (Time.timeScale, pauses));

        points[1].SendMessage("OnTriggerEnter", touch);
        Host.Seconds(0.2f);
        Rig.Near(new Vector3(40f, 10f, 10f), camera.transform.position);
        // The first room's onRoomExit has not fired after the second checkpoint. It is expected
        // only after the third, which also sets the acid target to 50.
        Assert.Equal(0, exits);
        points[2].SendMessage("OnTriggerEnter", touch);
        Host.Seconds(0.2f);
        Assert.Equal((1, 50f), (exits, flow.level.acid.targetAcidDensity));
        player.position = Vector3.zero;
        // After moving the player away, a retry is expected to put it at the last checkpoint
        // touched, (0, 0, 10), not at the start place.
        flow.Load();
        Rig.Near(new Vector3(0f, 0f, 10f), player.position);
    }

    [Fact]
    public void PauseFreezesTheGameUntilClosedAndRestartReloadsTheLevel()
    {
        Rig.Start();
        var flow = new Flow(false);
        // Level0 is a catalog entry holding a build action, which LoadSceneAsync runs to make the
        // scene's objects; here that is the AreaManager that spawns the player.
        Host.Catalog("Level0", (Action)(() => Area(flow, Rig.Go("Camera").AddComponent<Camera>(), Rig.Go("Range").AddComponent<BoxCollider>())));
        GameEventAsset events = flow.level.events;
        GameObject canvas = Host.Prefab(() => Rig.Canvas<PauseCanvas>("PauseCanvas", "_gameEvent", events).gameObject);
        Pause pause = null;
        Host.Build(() =>
        {
            GameObject go = Rig.Go("Pause");
            pause = Rig.Add<Pause>(go, "_gameEvent", events, "pauseCanvas", canvas, "soundPlayer", go.AddComponent<CriAtomSource>());
        });
        flow.Load("Level0");
        Host.Press("Pause");
        // The pause sound is expected to pause one frame after the press, and the time scale and
        // the InGame category one frame later.
        Host.Step();
        Assert.True(Rig.Sound(pause).isPaused);
        Host.Step();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(CriAtomExCategory.IsPaused("InGame"));
        Host.Seconds(0.2f);
        Host.Press("Cancel");
        // Cancel, pressed once the canvas has been open 0.2 s, is expected to close it and undo
        // the time stop and both sound pauses.
        Assert.True(Host.RunUntil(() => Root("PauseCanvas(Clone)") == null));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CriAtomExCategory.IsPaused("InGame") || Rig.Sound(pause).isPaused);

        Host.Focus(false);
        Host.Step(2);
        // Losing focus opens no canvas while isPausable is false. Setting it true, with focus
        // still lost, is expected to open one within two frames.
        Assert.Null(Root("PauseCanvas(Clone)"));
        pause.isPausable = true;
        Host.Step(2);
        Transform opened = Root("PauseCanvas(Clone)");
        Assert.NotNull(opened);
        Host.Seconds(0.2f);
        StatisticsCounter.instance.AddValue("TempKillCount", 3);
        int before = flow.started;
        // RestartScene with an empty argument is expected to reload the level and move the 3 in
        // TempKillCount into KillCount.
        opened.GetComponent<PauseCanvas>().RestartScene("");
        Assert.True(Host.RunUntil(() => flow.started > before));
        Assert.Equal("3", StatisticsCounter.instance.GetValue("KillCount"));
        // The restarted level's player is the only one, and it went away with the old level.
        GameObject player = Assert.Single(Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
            .SelectMany(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
            .SelectMany(g => Enumerable.Range(0, g.transform.childCount).Select(c => g.transform.GetChild(c).gameObject).Append(g)), g => g.CompareTag("Player"));
        // The search above covers roots and their direct children in every loaded scene, which is
        // where AreaManager's spawned Player(Clone) sits.
        Assert.Equal("Level0", player.scene.name);
        events.onPlayerDowned();
        // A single onPlayerDowned after the restart must be counted once.
        Assert.Equal("1", StatisticsCounter.instance.GetValue("DownedCount"));
    }

    [Fact]
    public void SpeedUpCyclesWithWindsResetsOnCancelWhenFastAndHudDims()
    {
        Rig.Start();
        var flow = new Flow();
        CanvasGroup hud = null;
        Host.Build(() =>
        {
            GameObject camera = Rig.Go("Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -10f);
            GameObject go = Rig.Go("Hud");
            hud = go.AddComponent<CanvasGroup>();
            Rig.Add<GUICanvasFade>(go, "FadePointY", 0.6f, "fade", hud, "fadeSpeed", 10f);
            // Three speeds; each C-Button press is expected to move to the next ratio.
            Rig.Add<HighSpeedGamePlay>(Rig.Go("Speed"), "_gameEvent", flow.level.events, "gameSpeedRatio", new[] { 1f, 2f, 4f });
        });
        flow.Load();
        FastWinds winds = flow.timer.GetComponentInChildren<FastWinds>();
        Assert.False(winds.enabled);
        Host.Press("C-Button");
        Host.Step();
        // The first press doubles time and starts the winds. Two frames later the second wind
        // image is expected to be shown.
        Assert.Equal((2f, true), (Time.timeScale, winds.enabled));
        Host.Step(2);
        Assert.True(winds.transform.GetChild(1).GetComponent<Image>().enabled);
        Host.Press("C-Button");
        Host.Step();
        Assert.Equal(4f, Time.timeScale);
        Host.Press("Cancel");
        Host.Step();
        // Cancel drops back to 1 and stops the winds. A second Cancel at normal speed is expected
        // to play no sound, so startCount stays the same.
        Assert.Equal((1f, false), (Time.timeScale, winds.enabled));
        int sounds = Rig.MenuSound().startCount;
        Host.Press("Cancel");
        Host.Step();
        Assert.Equal(sounds, Rig.MenuSound().startCount);

        Host.Press("C-Button");
        Host.Step();
        // A C-Button press during a pause is expected to be ignored. Resuming restores the speed
        // chosen before the pause (2), even though timeScale was set to 1 in between.
        flow.level.events.onPause();
        Time.timeScale = 1f;
        Host.Press("C-Button");
        Host.Step();
        flow.level.events.onPauseResume();
        Assert.Equal(2f, Time.timeScale);
        flow.level.events.onPlayerDetected();
        // Being detected is expected to reset to normal speed and stop the winds.
        Assert.Equal((1f, false), (Time.timeScale, winds.enabled));

        Assert.Equal(1f, hud.alpha);
        // With the camera at (0, 0, -10), raising the player to y 5 is expected to dim the HUD to
        // 0.1 within 0.2 s.
        flow.level.player.transform.position = new Vector3(0f, 5f, 0f);
        Host.Seconds(0.2f);
        Assert.Equal(0.1f, hud.alpha, 3);
    }

    [Fact]
    public void GameOverShowsItsPictureThenRetriesOrGivesUp()
    {
        Rig.Start();
        var flow = new Flow();
        flow.Load();
        flow.level.events.onPlayerDetected();
        Assert.True(Host.RunUntil(() => Root("CG(Clone)")?.GetComponent<Canvas>().enabled == true));
        Transform cg = Root("CG(Clone)");
        // A detection is expected to show Defeat_1A. The Wait image, with its 0.1 s fade, should
        // be clear after 0.2 s.
        Assert.Equal("Defeat_1A", cg.GetComponent<Image>().sprite.name);
        Host.Seconds(0.2f);
        Assert.Equal(0f, cg.Find("Wait").GetComponent<Image>().color.a);
        Host.Press("Fire");
        Assert.True(Host.RunUntil(() => Root("GameOverMenu(Clone)") != null));
        Host.Seconds(0.2f);
        Root("GameOverMenu(Clone)").GetComponent<GameOverMenuCanvas>().Retry();
        Assert.True(Host.RunUntil(() => flow.started == 2));
        Assert.Null(Root("CG(Clone)"));
        Assert.Null(Root("GameOverMenu(Clone)"));
        // Retry is expected to remove both canvases and release the picture, leaving Defeat_1A
        // with no Addressables references.
        Assert.Equal(0, Host.References("Defeat_1A"));

        flow.level.events.onPlayerDowned();
        Assert.True(Host.RunUntil(() => Root("CG(Clone)")?.GetComponent<Canvas>().enabled == true));
        // A down shows Defeat_1B instead. Giving up through Exit swaps it to Defeat_5B and closes
        // the menu, and Fire then leads to Title.
        Assert.Equal("Defeat_1B", Root("CG(Clone)").GetComponent<Image>().sprite.name);
        Host.Seconds(0.2f);
        Host.Press("Fire");
        Assert.True(Host.RunUntil(() => Root("GameOverMenu(Clone)") != null));
        Host.Seconds(0.2f);
        Root("GameOverMenu(Clone)").GetComponent<GameOverMenuCanvas>().Exit();
        Assert.Equal("Defeat_5B", Root("CG(Clone)").GetComponent<Image>().sprite.name);
        Assert.True(Host.RunUntil(() => Root("GameOverMenu(Clone)") == null));
        Host.Seconds(0.2f);
        Host.Press("Fire");
        Assert.True(Host.RunUntil(() => Rig.ActiveScene == "Title"));
    }

    [Fact]
    public void GameClearShowsTheResultSavesABetterRecordAndEnds()
    {
        Rig.Start();
        var flow = new Flow();
        // With mute on, the result is expected to show MUTE as the special and add a penalty.
        GameConfig.instance.mute.Value = true;
        flow.Load();
        Host.Seconds(1f);
        StatisticsCounter.instance.SetValue("TempAlertCount", 1);
        // One alert is recorded before the clear. A frame after onGameClear, time is slowed to
        // timeScaleOnGameClear.
        flow.level.events.onGameClear();
        Host.Step();
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Host.RunUntil(() => Root("Clear(Clone)") != null));
        Transform result = Root("Clear(Clone)");
        float time = flow.timer.GetTime();
        // Expected record: the timer time plus 20 for the single alert, 30 and 40. 0TotalTime
        // stores it as text.
        float total = time + 20f + 30f + 40f;
        Assert.Equal(total.ToString(), StatisticsCounter.instance.GetValue("0TotalTime"));
        Assert.Equal(("CASUAL", " MUTE ", "CLEARED"), (Rig.Shown(result.Find("Difficulty")), Rig.Shown(result.Find("Special")), Rig.Shown(result.Find("Badge"))));
        GameClearCanvas canvas = result.GetComponent<GameClearCanvas>();

        GameConfig.instance.mute.Value = false;
        StatisticsCounter.instance.SetValue("TempAlertCount", 0);
        GameConfig.instance.isManiac.Value = true;
        // The threshold is read from GameMaster's private field so DisplayResult can be called
        // again with the same values.
        var threshold = (ScoreThresholdAsset)typeof(GameMaster).GetField("scoreThreshold", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(flow.master);
        canvas.DisplayResult(0, threshold);
        // With no mute, no alerts and maniac on, nothing is expected to be added to the time. The
        // badge reads NOKILL NODETECTED, the smaller total replaces the record, and
        // 0NokillNoalertMANIAC is set.
        Assert.Equal(("NOKILL NODETECTED", time.ToString(), "True"), (Rig.Shown(result.Find("Badge")), StatisticsCounter.instance.GetValue("0TotalTime"), StatisticsCounter.instance.GetValue("0NokillNoalertMANIAC")));
        StatisticsCounter.instance.SetValue("TempAlertCount", 5);
        canvas.DisplayResult(0, threshold);
        // Five alerts give a worse total, so the saved 0TotalTime is expected to keep the better
        // one.
        Assert.Equal(time.ToString(), StatisticsCounter.instance.GetValue("0TotalTime"));

        Host.Seconds(0.2f);
        Host.Press("Fire");
        Host.Seconds(0.4f);
        // After the first Fire and 0.4 s, the result canvas is expected at full alpha; only the
        // second Fire leads to MainMenu.
        Assert.Equal(1f, result.GetComponent<CanvasGroup>().alpha);
        Host.Press("Fire");
        Assert.True(Host.RunUntil(() => Rig.ActiveScene == "MainMenu"));

        // Stages 1 to 3 are marked MANIAC before the ending, which is then expected to set
        // GalleryUnlocked.
        for (int i = 1; i < 4; i++)
            StatisticsCounter.instance.SetValue($"{i}Difficulty", "MANIAC");
        Host.Catalog("EndCG", Host.Blank<Sprite>("EndCG"));
        Image picture = null, fade = null;
        // End is a build action. It makes the picture, the fade and an EndScene that loads EndCG
        // through an AssetReference.
        Host.Catalog("End", (Action)(() =>
        {
            picture = Rig.Go("Picture", null, true).AddComponent<Image>();
            fade = Rig.Go("Fade", null, true).AddComponent<Image>();
            Rig.Add<EndScene>(picture.gameObject, "CG", picture, "Fade", fade, "loadCG", new AssetReference("EndCG"), "fadeTime", 0.1f, "timeStandbyWaitKey", 0.5f);
        }));
        Host.Seconds(1f);
        flow.master.OnGameEnd();
        Assert.True(Host.RunUntil(() => Rig.ActiveScene == "End" && picture.sprite != null));
        Assert.Equal("True", StatisticsCounter.instance.GetValue("GalleryUnlocked"));
        Host.Seconds(0.1f);
        Host.Press("Fire");
        Host.Seconds(1f);
        // The first Fire is expected to leave the End scene open with its fade still clear; only
        // the second press returns to Title.
        Assert.Equal(("End", 0f), (Rig.ActiveScene, fade.color.a));
        Host.Press("Fire");
        Assert.True(Host.RunUntil(() => Rig.ActiveScene == "Title"));
    }
}
