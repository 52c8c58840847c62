/// <summary>
/// Shows and toggles the spirit setting as ON or OFF, storing each flip in GameConfig.spirit, which
/// the config save reads back.
/// </summary>
public class ConfigSpirit : ConfigBool
{
    protected override void Init()
    {
        flg = GameConfig.instance.spirit.Value;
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

        GameConfig.instance.spirit.Value = flg;
        SetText();
    }
}
