namespace Mine.Localization
{
    /// <summary>
    /// The value indexes the per-language tables and fonts.
    /// </summary>
    public enum Language
    {
        JP,
        EN,
        CHS,
        CHT,
        KO
    }

    /// <summary>
    /// A scene object that reloads its localized data when the language changes.
    /// </summary>
    public interface Localization
    {
        void LoadLocalizeData();
    }
}
