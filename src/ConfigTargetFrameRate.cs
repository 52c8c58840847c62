/*
 * A frame-rate cap setting where current is the cap's offset from limit.x and -1 means unlimited;
 * every change is written to Application.targetFrameRate.
 */
using UnityEngine;

public class ConfigTargetFrameRate : ConfigList
{
    [SerializeField]
    private Vector2Int limit;

    public override void SetDescriptionKey(DescriptionText description)
    {
        if (_description == null)
        {
            _description = description;
        }

        _description.SetKey(current == -1 ? "MaxFrame_Unlimited" : "MaxFrame_Limited");
    }

    protected override void SetText()
    {
        _text.text = (current == -1 ? "UNLIMITED" : $"{current + limit.x}fps");
    }

    protected override void Init()
    {
        // The range is inclusive: limit (30, 144) gives 115 entries, and a target of 60 starts
        // current at 30, shown as "60fps".
        count = limit.y - limit.x + 1;

        current = Application.targetFrameRate;
        if (current != -1)
        {
            current -= limit.x;
        }

        SetText();

        inputPressInterval = 0.03f;
    }

    protected override void SwitchList(int dir)
    {
        // Stepping up past the top cap goes to unlimited and stepping down from unlimited returns
        // to the top cap. Stepping down at the lowest cap does nothing.
        if (current == limit.y - limit.x && dir > 0)
        {
            current = -1;
            SoundManager.instance.Play("System", "Select");
        }
        else if (current == -1)
        {
            if (dir < 0)
            {
                current = limit.y - limit.x;
                SoundManager.instance.Play("System", "Select");
            }
        }
        else if (current > 0 || dir > 0)
        {
            base.SwitchList(dir);
        }

        if (!GameConfig.instance.isChanged)
        {
            GameConfig.instance.isChanged = true;
        }

        _description.SetKey(current == -1 ? "MaxFrame_Unlimited" : "MaxFrame_Limited");

        Application.targetFrameRate = current == -1 ? -1 : current + limit.x;

        SetText();
    }
}
