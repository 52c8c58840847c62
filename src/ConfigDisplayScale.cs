/// <summary>
/// Display scale slider shown as a whole percent; each step writes GameConfig.displayScale, whose
/// action resizes every registered camera's viewport.
/// </summary>
public class ConfigDisplayScale : ConfigSlider
{
    protected override void SetText()
    {
        _text.text = ratio.ToString("P0");
    }

    protected override void Init()
    {
        ratio = GameConfig.instance.displayScale.Value;
        SetText();
    }

    protected override void ModifySlider(float value)
    {
        base.ModifySlider(value);

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        GameConfig.instance.displayScale.Value = ratio;
        SetText();
    }
}
