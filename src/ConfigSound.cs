/*
 * Volume slider for the CriAtom category named in the inspector; Init reads that category's volume
 * and each step sets it directly, outside GameConfig.
 */
using UnityEngine;

public class ConfigSound : ConfigSlider
{
    [SerializeField] string categoryName;

    protected override void SetText()
    {
        _text.text = ratio.ToString("P0");
    }

    protected override void Init()
    {
        ratio = CriAtom.GetCategoryVolume(categoryName);
        SetText();
    }

    protected override void ModifySlider(float value)
    {
        base.ModifySlider(value);

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        CriAtom.SetCategoryVolume(categoryName, ratio);
        SetText();
    }
}
