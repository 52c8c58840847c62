/*
 * Toggles cursor visibility as SHOW or HIDE; the state lives only in Cursor.visible, which
 * GameConfigData reads back when saving.
 */
using UnityEngine;

public class ConfigCursor : ConfigBool
{
    protected override void Init()
    {
        flg = Cursor.visible;
        SetText();
    }

    protected override void SetText()
    {
        _text.text = flg ? "SHOW" : "HIDE";
    }

    protected override void FlipBool()
    {
        base.FlipBool();

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        Cursor.visible = flg;
        SetText();
    }
}
