/// <summary>
/// Toggles a standard/overpower label and keeps the description key in step; flg starts false
/// because Init reads no stored value.
/// </summary>
public class ConfigOverPower : ConfigBool
{
    DescriptionText _description;

    public override void SetDescriptionKey(DescriptionText description)
    {
        if (_description == null) _description = description;
        _description.SetKey(flg ? "GameMode_OverPower" : "GameMode_Standard");
    }

    protected override void Init()
    {
        SetText();
    }

    protected override void SetText()
    {
        _text.text = flg ? "OVERPOWER" : "STANDARD";
    }

    protected override void FlipBool()
    {
        base.FlipBool();

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        // Needs SetDescriptionKey to have run first, since _description is only set there.
        _description.SetKey(flg ? "GameMode_OverPower" : "GameMode_Standard");
        SetText();
    }
}
