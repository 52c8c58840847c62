/*
 * Caches the font for the configured language, loading it through Addressables and releasing the
 * previous one when the language changes. Add and Release count users and free the font when the
 * count falls to zero.
 */
using UnityEngine;
using Mine.Localization;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;

[CreateAssetMenu(menuName = "ScriptableObjects/Locale/LocaleFont")]
public class LocaleFontAsset : ScriptableObject
{
    [System.Serializable]
    public class LocaleFont
    {
        public Language locale;
        public AssetReference font;
    }

    [SerializeField]
    private LocaleFont[] LocaleFonts;

    private Language currentLang;
    private Font currentFont;

    private int loadNum = 0;

    private void OnEnable()
    {
        currentLang = GameConfig.instance.language.Value;
    }

    public async UniTask<Font> GetFont()
    {
        if (currentFont != null && currentLang == GameConfig.instance.language.Value)
        {
            return currentFont;
        }
        else
        {
            return await LoadFont();
        }
    }

    private async UniTask<Font> LoadFont()
    {
        if (currentFont != null)
        {
            Addressables.Release(currentFont);
            currentFont = null;
        }

        // LocaleFonts is indexed by the language's integer value, so its order must follow the
        // Language enum.
        currentFont = await Addressables.LoadAssetAsync<Font>(LocaleFonts[(int)GameConfig.instance.language.Value].font);
        currentLang = GameConfig.instance.language.Value;

        return currentFont;
    }

    public void Add()
    {
        loadNum++;
    }

    public void Release()
    {
        loadNum--;

        // The font stays loaded while any user remains, or when none is loaded.
        if(loadNum > 0 || currentFont == null)
        {
            return;
        }

        Addressables.Release(currentFont);
        currentFont = null;
    }
}
