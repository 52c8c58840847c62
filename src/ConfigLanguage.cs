/*
 * A settings entry that cycles through a list of languages, starting at the one matching the
 * configured language, and writes each choice back to GameConfig.
 */
using Mine.Localization;
using UnityEngine;

public class ConfigLanguage : ConfigList
{
    [System.Serializable]
    public class LanguageList
    {
        public Language language;
        public string text;
    }

    [SerializeField]
    private LanguageList[] list;

    protected override void Init()
    {
        count = list.Length;
        current = 0;

        while (current < count)
        {
            if (list[current].language == GameConfig.instance.language.Value)
            {
                break;
            }
            current++;
        }

        // With no matching entry current ends equal to count, so it falls back to the first
        // language.
        if (current == count)
        {
            current = 0;
        }

        SetText();
    }

    protected override void SetText()
    {
        _text.text = list[current].text;
    }

    protected override void SwitchList(int dir)
    {
        base.SwitchList(dir);

        if (!GameConfig.instance.isChanged)
        {
            GameConfig.instance.isChanged = true;
        }

        GameConfig.instance.language.Value = list[current].language;

        SetText();
    }
}
