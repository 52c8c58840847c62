/*
 * Picks standard or maniac mode as a two-entry list stored in GameConfig.isManiac, where index 1
 * means maniac; texts and keys give the label and description key for each index.
 */
using Mine.Localization;
using UnityEngine;

public class ConfigGameMode : ConfigList
{
    [SerializeField] string[] texts;
    [SerializeField] string[] keys;

    public override void SetDescriptionKey(DescriptionText description)
    {
        // Caches the first DescriptionText passed; later calls reuse it and ignore their argument.
        if (_description == null) _description = description;
        _description.SetKey(keys[current]);
    }

    protected override void SetText()
    {
        _text.text = texts[current];
    }

    protected override void Init()
    {
        count = 2;
        current = GameConfig.instance.isManiac.Value ? 1 : 0;
        SetText();
    }

    protected override void SwitchList(int dir)
    {
        base.SwitchList(dir);

        if (!GameConfig.instance.isChanged) GameConfig.instance.isChanged = true;

        _description.SetKey(keys[current]);
        GameConfig.instance.isManiac.Value = current == 1;
        SetText();
    }
}
