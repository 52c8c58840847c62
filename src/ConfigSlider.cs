/*
 * Base for sliders: each press or repeat moves ratio by offset toward the pressed side, clamped to
 * clamp.x..clamp.y.
 */
using UnityEngine;

public abstract class ConfigSlider : ConfigMenuItem
{
    [SerializeField] Vector2 clamp;
    [SerializeField] float offset;

    protected float ratio;

    void Update()
    {
        if (GetAxisDown())
        {
            ModifySlider(Mathf.Sign(axis) * offset);
        }
    }

    protected override void SetText()
    {
        _text.text = ratio.ToString("P0");
    }

    protected virtual void ModifySlider(float value)
    {
        var oldRatio = ratio;

        ratio = Mathf.Clamp(ratio + value, clamp.x, clamp.y);

        // At a bound the clamp returns the old value, e.g. 1.0 + 0.1 within (0, 1), so no sound
        // plays.
        if (Mathf.Approximately(oldRatio, ratio))
        {
            return;
        }

        SoundManager.instance.Play("System", "Select");
        GameConfig.instance.isChanged = true;
    }
}
