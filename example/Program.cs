/*
 * Drives one start-up and shut-down of the game without a window. Scene content is registered by
 * address, and the initializer decides which scene opens first. If the title opens, the run waits
 * a second, presses Fire and keeps running until the main menu opens. Either way it then asks to
 * quit, reports whether that first request took effect at once, runs frames until quitting happens
 * and checks which save files exist.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: makes scene 0 with the initializer, fills the catalog, runs frames and tells what happens.
string streamingAssets = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
Host.Start(streamingAssets);

Host.Catalog("SimpleFade", Host.Prefab(() =>
{
    var fade = new GameObject("SimpleFade", typeof(RectTransform));
    Host.Set(fade.AddComponent<FadeController>(), "_image", fade.AddComponent<Image>());
    return fade;
}));
Host.Catalog("Title", (Action)(() =>
{
    var prompt = new GameObject("PressToStart", typeof(RectTransform));
    var text = prompt.AddComponent<TextMeshProUGUI>();
    text.text = "PRESS FIRE";
    var start = prompt.AddComponent<PressToStartText>();
    Host.Set(start, "text", text);
    Host.Set(start, "blinkTimeScale", new[] { 1f, 4f });
    Host.Set(start, "blinkCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
}));
foreach (string scene in new[] { "Language", "Error", "MainMenu" })
    Host.Catalog(scene, (Action)(() => new GameObject(scene)));

Host.FirstScene(() =>
{
    var initializer = new GameObject("ApplicationInitializer").AddComponent<ApplicationInitializer>();
    Host.Set(initializer, "errorScene", new AssetReference("Error"));
    Host.Set(initializer, "firstScene", new AssetReference("Title"));
    Host.Set(initializer, "languageScene", new AssetReference("Language"));
});

// Stays null until a scene load is reported; the first RunUntil waits on exactly that change, and
// the title branch waits for it to become MainMenu.
string opened = null;
AddressableSceneManager.instance.onSceneLoaded += () =>
{
    opened = SceneManager.GetActiveScene().name;
    Console.WriteLine($"Scene opened: {opened} (frame {Time.frameCount})");
};

Host.RunUntil(() => opened != null);
if (opened == "Title")
{
    Host.Seconds(1f);
    Console.WriteLine("Pressing Fire on the title");
    Host.Press("Fire");
    Host.RunUntil(() => opened == "MainMenu");
}

Console.WriteLine("Quit requested");
Application.Quit();
// Host.quit is read right after the request, so it shows whether quitting already happened inside
// the Quit call itself.
Console.WriteLine(Host.quit ? "Quit at once" : "First quit request refused while saving");
Host.RunUntil(() => Host.quit);
Console.WriteLine($"Settings file written: {File.Exists(Path.Combine(streamingAssets, "config.cfg"))}");
Console.WriteLine($"Statistics written: {File.Exists(Path.Combine(streamingAssets, "Save", "statsB.stt"))}");
Console.WriteLine($"Quit after frame {Time.frameCount}");
