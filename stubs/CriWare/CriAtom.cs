// Stand-in for the CRI ADX2 sound middleware. No sound comes out: it keeps category and bus volumes,
// paused categories, each player's cue and fade times and whether it plays.
using System.Collections.Generic;
using UnityEngine;

public class CriAtomExAcb
{
    public CriAtomExAcb(string name) { this.name = name; }

    public string name { get; }
}

public static class CriAtom
{
    private static readonly Dictionary<string, CriAtomExAcb> acbs = new();
    private static readonly Dictionary<string, float> categoryVolumes = new();

    /// <summary>
    /// Any name gets an ACB here, made on first request and kept; in CRI's plugin a cue sheet that
    /// was never added gives null.
    /// </summary>
    public static CriAtomExAcb GetAcb(string cueSheetName)
    {
        if (!acbs.TryGetValue(cueSheetName, out CriAtomExAcb acb))
            acbs[cueSheetName] = acb = new CriAtomExAcb(cueSheetName);
        return acb;
    }

    /// <summary>A category never set reads 1.</summary>
    public static float GetCategoryVolume(string name) => categoryVolumes.TryGetValue(name, out float volume) ? volume : 1f;
    public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;
}

public static class CriAtomExAsr
{
    private static readonly Dictionary<string, float> busVolumes = new();

    /// <summary>A bus never set reads 1.</summary>
    public static void GetBusVolume(string busName, ref float volume) => volume = busVolumes.TryGetValue(busName, out float v) ? v : 1f;
    public static void SetBusVolume(string busName, float volume) => busVolumes[busName] = volume;
}

public static class CriAtomExCategory
{
    private static readonly HashSet<string> paused = new();

    public static void Pause(string name, bool sw)
    {
        if (sw)
            paused.Add(name);
        else
            paused.Remove(name);
    }

    public static bool IsPaused(string name) => paused.Contains(name);
}

public class CriAtomExPlayer
{
    /// <summary>
    /// Only Stop and Playing exist here, while the plugin's status also has Prep, PlayEnd and
    /// Error.
    /// </summary>
    public enum Status
    {
        Stop,
        Playing,
    }

    public CriAtomExAcb acb { get; private set; }
    public string cueName { get; private set; }
    public bool hasFader { get; private set; }
    public int fadeInTime { get; private set; }
    public int fadeOutTime { get; private set; }
    public int fadeInStartOffset { get; private set; }
    public bool isPaused { get; private set; }
    /// <summary>How many times a cue was started.</summary>
    public int startCount { get; private set; }
    private bool playing;

    public Status GetStatus() => playing ? Status.Playing : Status.Stop;

    public void SetCue(CriAtomExAcb acb, string name)
    {
        this.acb = acb;
        cueName = name;
    }

    /// <summary>
    /// Returns nothing, while the plugin's Start returns a playback handle.
    /// </summary>
    public void Start()
    {
        playing = true;
        isPaused = false;
        startCount++;
    }

    public void Stop() => playing = false;
    public void Pause(bool sw) => isPaused = sw;
    public void AttachFader() => hasFader = true;

    public void ResetFaderParameters()
    {
        fadeInTime = fadeOutTime = fadeInStartOffset = 0;
    }

    public void SetFadeInTime(int ms) => fadeInTime = ms;
    public void SetFadeOutTime(int ms) => fadeOutTime = ms;
    public void SetFadeInStartOffset(int ms) => fadeInStartOffset = ms;
}

/// <summary>The sound source component: plays cues of its cue sheet on its own player.</summary>
public class CriAtomSource : MonoBehaviour
{
    public string cueSheet = "";
    private CriAtomExPlayer _player;

    public CriAtomExPlayer player => _player ??= new CriAtomExPlayer();

    public void Play(string cueName)
    {
        player.SetCue(CriAtom.GetAcb(cueSheet), cueName);
        player.Start();
    }

    public void Stop() => player.Stop();
    public void Pause(bool sw) => player.Pause(sw);
}
