/// <summary>
/// Master volume slider read from and written to the CriAtomExAsr "MasterOut" bus directly, outside
/// GameConfig's Data fields; the label shows a whole percent.
/// </summary>
public class ConfigGeneralSound : ConfigSlider
{
    protected override void SetText()
    {
        _text.text = ratio.ToString("P0");
    }

    protected override void Init()
    {
        CriAtomExAsr.GetBusVolume("MasterOut", ref ratio);
        SetText();
    }

    protected override void ModifySlider(float value)
    {
        base.ModifySlider(value);

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        CriAtomExAsr.SetBusVolume("MasterOut", ratio);
        SetText();
    }
}
