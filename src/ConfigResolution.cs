/*
 * Offers a resolution list that depends on the screen mode: a configured windowed list, or 16:9
 * full-screen modes gathered from the display in Init. Init and the two Init*Resolution methods
 * reset count and pick a starting entry from the current screen, and SwitchList applies the chosen
 * entry. Both paths then call ConfigVSync to re-clamp, because its options depend on the refresh
 * rate.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigResolution : ConfigList
{
    [SerializeField]
    private List<Vector2Int> windowedResolutions;
    private List<Resolution> fullScreenResolutions;

    [SerializeField]
    private ConfigVSync configVSync;

    /// <summary>
    /// ConfigFullScreenMode reads this to skip exclusive full screen when it is zero; the list
    /// exists only after Init.
    /// </summary>
    public int fullResolutionNum
    {
        get
        {
            return fullScreenResolutions.Count;
        }
    }

    protected override void SetText()
    {
        // current indexes whichever list count was last set for, so the text follows the present
        // screen mode.
        if (Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
        {
            SetFullScreenText();
        }
        else
        {
            SetWindowedText();
        }
    }

    void SetWindowedText()
    {
        _text.text = $"{windowedResolutions[current].x}x{windowedResolutions[current].y}";
    }

    void SetFullScreenText()
    {
        _text.text = $"{fullScreenResolutions[current].width}x{fullScreenResolutions[current].height}@{fullScreenResolutions[current].refreshRate}Hz";
    }

    protected override void Init()
    {
        fullScreenResolutions = new List<Resolution>();

        // The loop stops at the first mode wider than the last windowed entry, which only works if
        // Screen.resolutions is in ascending order, and skips taller ones. For example, 1920x1080
        // passes the 16:9 check because 1080/1920 = 0.5625.
        foreach (Resolution res in Screen.resolutions)
        {
            if (res.width > windowedResolutions[windowedResolutions.Count - 1].x)
            {
                break;
            }

            if (res.height > windowedResolutions[windowedResolutions.Count - 1].y)
            {
                continue;
            }

            if (Mathf.Approximately((float)res.height / res.width, 9.0f / 16.0f))
            {
                fullScreenResolutions.Add(res);
            }
        }

        if (Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
        {
            InitFullScreenResolution(Screen.fullScreenMode);
        }
        else
        {
            InitWindowedResolution(Screen.fullScreenMode);
        }
    }

    public void InitFullScreenResolution(FullScreenMode fullScreenMode)
    {
        count = fullScreenResolutions.Count;

        // With no usable full-screen mode, it falls back to the windowed list.
        if (count == 0)
        {
            InitWindowedResolution(FullScreenMode.Windowed);
            return;
        }

        current = 0;
        // Picks the first mode at least as large as the display in width, height and refresh rate,
        // or the last mode if none is. For example, with 1280x720@60, 1920x1080@60 and
        // 1920x1080@144 on a 1920x1080@144 display, index 2 is chosen.
        while (current < count && (fullScreenResolutions[current].width < Screen.currentResolution.width || fullScreenResolutions[current].height < Screen.currentResolution.height || fullScreenResolutions[current].refreshRate < Screen.currentResolution.refreshRate))
        {
            current++;
        }

        if (current == count)
        {
            current = count - 1;
        }

        Screen.SetResolution(fullScreenResolutions[current].width, fullScreenResolutions[current].height, fullScreenMode, fullScreenResolutions[current].refreshRate);

        configVSync.ClampVSyncCount();

        SetFullScreenText();
    }

    public void InitWindowedResolution(FullScreenMode fullScreenMode)
    {
        count = windowedResolutions.Count;

        int baseWidth;

        // In windowed mode the window width is the base; otherwise the display width is.
        if (Screen.fullScreenMode == FullScreenMode.Windowed)
        {
            baseWidth = Screen.width;
        }
        else
        {
            baseWidth = Screen.currentResolution.width;
        }

        current = 0;
        while (current < count && windowedResolutions[current].x < baseWidth)
        {
            current++;
        }

        // If every entry is narrower than the base, the middle one is used: 5 entries give index
        // 2.
        if (current == count)
        {
            current = Mathf.FloorToInt(count * 0.5f);
        }

        Screen.SetResolution(windowedResolutions[current].x, windowedResolutions[current].y, fullScreenMode);

        SetWindowedText();
    }

    protected override void SwitchList(int dir)
    {
        base.SwitchList(dir);

        if (!GameConfig.instance.isChanged)
        {
            GameConfig.instance.isChanged = true;
        }

        if (Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
        {
            Screen.SetResolution(fullScreenResolutions[current].width, fullScreenResolutions[current].height, Screen.fullScreenMode, fullScreenResolutions[current].refreshRate);
        }
        else
        {
            // A refresh rate of 0 leaves the rate to Unity in non-exclusive modes.
            Screen.SetResolution(windowedResolutions[current].x, windowedResolutions[current].y, Screen.fullScreenMode, 0);
        }

        configVSync.ClampVSyncCount();

        SetText();
    }
}
