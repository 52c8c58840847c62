/*
 * A V-Sync setting whose number of options grows with the display refresh rate. texts and keys are
 * indexed by current, and the choice is written to QualitySettings.vSyncCount.
 */
using UnityEngine;

public class ConfigVSync : ConfigList
{
    [SerializeField]
    private string[] texts;

    [SerializeField]
    private string[] keys;

    public override void SetDescriptionKey(DescriptionText description)
    {
        if (_description == null)
        {
            _description = description;
        }

        _description.SetKey(keys[current]);
    }

    protected override void SetText()
    {
        _text.text = texts[current];
    }

    protected override void Init()
    {
        ClampVSyncCount();
        SetText();
    }

    protected override void SwitchList(int dir)
    {
        base.SwitchList(dir);

        if (!GameConfig.instance.isChanged)
        {
            GameConfig.instance.isChanged = true;
        }

        _description.SetKey(keys[current]);

        QualitySettings.vSyncCount = current;

        SetText();
    }

    public void ClampVSyncCount()
    {
        int refreshRate = Screen.currentResolution.refreshRate;

        // Higher refresh rates allow more options: 144 Hz gives count 3, so values 0 to 2. texts
        // and keys need five entries to cover 240 Hz.
        if (refreshRate >= 240)
        {
            count = 5;
        }
        else if (refreshRate >= 180)
        {
            count = 4;
        }
        else if (refreshRate >= 120)
        {
            count = 3;
        }
        else
        {
            count = 2;
        }

        // Only current is clamped, so a stored 3 becomes 2 at 144 Hz; QualitySettings itself is
        // not changed here.
        current = Mathf.Clamp(QualitySettings.vSyncCount, 0, count - 1);
    }
}
