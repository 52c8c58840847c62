/*
 * A settings entry that cycles through the configured full-screen modes and applies the chosen one
 * to Screen. When entering or leaving exclusive full screen, it tells ConfigResolution to rebuild
 * its list. Init and GetFullScreenMode select the entry that matches the current mode.
 */
using UnityEngine;

public class ConfigFullScreenMode : ConfigList
{
    [System.Serializable]
    private class CFullScreenMode
    {
        public string text;
        public FullScreenMode fullScreenMode;
        public string key;
    }

    [SerializeField]
    private ConfigResolution configResolution;

    [SerializeField]
    CFullScreenMode[] fullScreenModes;

    public override void SetDescriptionKey(DescriptionText description)
    {
        if (_description == null)
        {
            _description = description;
        }

        _description.SetKey(fullScreenModes[current].key);
    }

    protected override void SetText()
    {
        _text.text = fullScreenModes[current].text;
    }

    public void GetFullScreenMode(UnityEngine.UI.Text text)
    {
        current = 0;
        // Finds the entry whose mode equals the current screen mode; with no match the search runs
        // off the end and falls back to the first entry.
        while (current < fullScreenModes.Length && fullScreenModes[current].fullScreenMode != Screen.fullScreenMode)
        {
            current++;
        }
        if (current == fullScreenModes.Length)
        {
            current = 0;
        }

        SetText();
    }

    protected override void Init()
    {
        count = fullScreenModes.Length;

        current = 0;
        while (current < count && fullScreenModes[current].fullScreenMode != Screen.fullScreenMode)
        {
            current++;
        }

        if (current == count)
        {
            current = 0;
        }

        SetText();
    }

    protected override void SwitchList(int dir)
    {
        // Recorded before moving, so the windowed resolution list is restored only when leaving
        // exclusive full screen.
        bool wasExclusiveFullScreen = false;

        if (fullScreenModes[current].fullScreenMode == FullScreenMode.ExclusiveFullScreen)
        {
            wasExclusiveFullScreen = true;
        }

        base.SwitchList(dir);

        // When no full-screen resolution was found, exclusive full screen is skipped by moving
        // once more in the same direction.
        if (fullScreenModes[current].fullScreenMode == FullScreenMode.ExclusiveFullScreen && configResolution.fullResolutionNum == 0)
        {
            base.SwitchList(dir);
        }

        if (!GameConfig.instance.isChanged)
        {
            GameConfig.instance.isChanged = true;
        }

        _description.SetKey(fullScreenModes[current].key);

        // The screen mode is set before ConfigResolution rebuilds its list for that mode.
        Screen.fullScreenMode = fullScreenModes[current].fullScreenMode;

        if (fullScreenModes[current].fullScreenMode == FullScreenMode.ExclusiveFullScreen)
        {
            configResolution.InitFullScreenResolution(fullScreenModes[current].fullScreenMode);
        }
        else if (wasExclusiveFullScreen)
        {
            configResolution.InitWindowedResolution(fullScreenModes[current].fullScreenMode);
        }

        SetText();
    }
}
