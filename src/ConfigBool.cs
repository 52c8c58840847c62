/// <summary>
/// Base for on/off items: each horizontal press plays the select sound, inverts flg and marks the
/// config changed.
/// </summary>
public abstract class ConfigBool : ConfigMenuItem
{
    protected bool flg;

    void Update()
    {
        if (GetAxisDown())
        {
            FlipBool();
        }
    }

    protected virtual void FlipBool()
    {
        SoundManager.instance.Play("System", "Select");
        flg = !flg;
        GameConfig.instance.isChanged = true;
    }
}
