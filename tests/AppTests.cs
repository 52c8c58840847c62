/*
 * Boots the whole app in a temporary folder and checks three things: which scene start-up opens,
 * how quitting is delayed, and how scene changes are ordered. Each test begins with Rig.Start,
 * which returns the data folder. Boot, Host.Start or FirstScene then brings the app up, and every
 * condition the app must reach goes through Host.RunUntil, whose result is asserted true. Results
 * are read back through Rig.ActiveScene, SceneManager, the files in the folder and the singleton
 * instances.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AppTests
{
    /// <summary>
    /// Also requires Time.timeScale to be 1 again, so a scene counts as opened only after its
    /// change has finished, not as soon as the name switches.
    /// </summary>
    private static bool Opened(string scene) => Host.RunUntil(() => Rig.ActiveScene == scene && Time.timeScale == 1f);

    [Fact]
    public void StartOpensLanguageThenTitleOrErrorForUnreadableStatistics()
    {
        string folder = Rig.Start();
        Rig.Boot();
        Assert.True(Opened("Language"));

        Rig.Wait(GameConfig.instance.Save());
        // The saved settings are copied into a new empty folder, so this boot differs from the
        // first only by config.cfg and is expected to skip Language and go to Title.
        File.Copy(Path.Combine(folder, "config.cfg"), Path.Combine(Rig.Start(), "config.cfg"));
        Rig.Boot();
        Assert.True(Opened("Title"));

        folder = Rig.Start();
        Directory.CreateDirectory(Path.Combine(folder, "Save"));
        File.WriteAllText(Path.Combine(folder, "Save", "statsA.stt"), "not a statistics file");
        Rig.Boot();
        Assert.True(Opened("Error"));
    }

    [Fact]
    public void FirstQuitIsRefusedUntilSettingsAndStatisticsAreSaved()
    {
        string folder = Rig.Start();
        Rig.Boot();
        Assert.True(Opened("Language"));
        StatisticsCounter.instance.AddValue("TempKillCount", 2);
        bool unloaded = false;
        AddressableSceneManager.instance.onSceneUnloaded += () => unloaded = true;

        Application.Quit();
        Assert.False(Host.quit);
        // Quit is held back at first and is expected to go through only after frames run, with
        // onSceneUnloaded raised and config.cfg written.
        Assert.True(Host.RunUntil(() => Host.quit));
        Assert.True(unloaded);
        Assert.True(File.Exists(Path.Combine(folder, "config.cfg")));
        Rig.FreshSingletons();
        Host.Start(folder);
        Rig.Wait(StatisticsCounter.instance.Load());
        // After a fresh start from the same folder, the 2 added to TempKillCount is expected to
        // appear in the saved KillCount.
        Assert.Equal("2", StatisticsCounter.instance.GetValue("KillCount"));
    }

    [Fact]
    public void SceneChangeFadesRunsHandlersInOrderAndRefusesWhileLoading()
    {
        Rig.Start();
        Rig.Catalog("A", "B");
        Host.FirstScene(() => { });
        var manager = AddressableSceneManager.instance;
        string calls = "";
        manager.onSceneUnloaded += () => calls += "unload ";
        manager.onSceneLoaded += () => calls += "load:" + Rig.ActiveScene + " ";

        Assert.True(manager.ChangeScene("A"));
        Assert.False(manager.ChangeScene("B"));
        Assert.False(manager.DummyLoad());
        Assert.True(Opened("A"));
        Assert.True(Host.RunUntil(() => manager.DummyLoad()));
        Assert.True(Host.RunUntil(() => manager.ChangeScene("B")));
        Assert.True(Opened("B"));

        // ChangeScene("B") and DummyLoad were refused while A was loading. The accepted DummyLoad
        // reloads A, so A's load handler runs twice before B's.
        Assert.Equal("unload load:A unload load:A unload load:B ", calls);
        Assert.Equal(2, SceneManager.sceneCount);
        Image fade = SceneManager.GetSceneByBuildIndex(0).GetRootGameObjects()[0].GetComponent<Image>();
        Assert.True(Host.RunUntil(() => fade.color.a == 0f));
        Assert.Empty(Host.errors);
    }
}
