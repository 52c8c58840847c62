/// <summary>
/// Shows and toggles the classic setting as ON or OFF, reading it at startup and writing each flip
/// back to GameConfig.classic.
/// </summary>
public class ConfigClassic : ConfigBool
{
    protected override void Init()
    {
        flg = GameConfig.instance.classic.Value;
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

        GameConfig.instance.classic.Value = flg;
        SetText();
    }
}
