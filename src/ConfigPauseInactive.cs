/// <summary>
/// A boolean setting for whether the game pauses or keeps running when inactive. It reads and
/// writes GameConfig.pauseOnInactive and shows PAUSE or RUN with a matching description key.
/// </summary>
public class ConfigPauseInactive : ConfigBool
{
    private DescriptionText _description;

    public override void SetDescriptionKey(DescriptionText description)
    {
        if (_description == null)
        {
            _description = description;
        }

        _description.SetKey(flg ? "OnInactive_Pause" : "OnInactive_Run");
    }

    protected override void Init()
    {
        flg = GameConfig.instance.pauseOnInactive.Value;
        SetText();
    }

    protected override void SetText()
    {
        _text.text = flg ? "PAUSE" : "RUN";
    }

    protected override void FlipBool()
    {
        // The flip comes first, so the description, the stored value and the text all use the new
        // state.
        base.FlipBool();

        if (!GameConfig.instance.isChanged)
        {
            GameConfig.instance.isChanged = true;
        }

        _description.SetKey(flg ? "OnInactive_Pause" : "OnInactive_Run");
        GameConfig.instance.pauseOnInactive.Value = flg;
        SetText();
    }
}
