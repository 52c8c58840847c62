/// <summary>
/// Shows and toggles the mute setting as ON or OFF, writing each flip to GameConfig.mute so the
/// saved config picks it up.
/// </summary>
public class ConfigMute : ConfigBool
{
    protected override void Init()
    {
        flg = GameConfig.instance.mute.Value;
        SetText();
    }

    protected override void SetText()
    {
        _text.text = flg ? "ON" : "OFF";
    }

    protected override void FlipBool()
    {
        base.FlipBool();

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        GameConfig.instance.mute.Value = flg;
        SetText();
    }
}
