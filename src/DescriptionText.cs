/*
 * Loads per-language "key,value" tables from StreamingAssets and writes the text for a chosen key
 * into a UI Text, filling "{}" placeholders with arguments. Awake builds one dictionary per
 * Language value and reads every file asynchronously. A key set before loading finishes is kept
 * and applied once isLoaded turns true. LoadLocalizeData swaps in the locale font and redraws; the
 * font asset is added in Awake and released in OnDestroy.
 */
using Cysharp.Threading.Tasks;
using Mine.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class DescriptionText : MonoBehaviour, Localization
{
    GameObject m_gameObject;
    [SerializeField]
    Text text;
    [SerializeField]
    int widthOffset;
    [SerializeField]
    int heightOffset;
    [SerializeField]
    string localizePath;
    [SerializeField]
    LocaleFontAsset localeFont;
    bool isLoaded = false;
    string key;
    string[] args;
    /// <summary>
    /// Indexed by (int)Language, which assumes the enum values run from 0 to count-1.
    /// </summary>
    Dictionary<string, string>[] dic;

    public void SetKey(string value, string[] array = null)
    {
        // An empty key is ignored and the current text stays.
        if (value == "")
            return;
        key = value;
        args = array;
        if (isLoaded)
            SetText();
    }

    async void Awake()
    {
        isLoaded = false;
        m_gameObject = gameObject;

        dic = new Dictionary<string, string>[System.Enum.GetNames(typeof(Language)).Length];
        foreach (Language lang in System.Enum.GetValues(typeof(Language)))
            dic[(int)lang] = new();
        localeFont.Add();

        if (localizePath != "")
            await LoadOnAwake();
    }

    async UniTask LoadOnAwake()
    {
        string[] path = { Application.streamingAssetsPath + "/Localization/" + localizePath + "/" + localizePath, ".lct" };
        try
        {
            foreach (Language lang in System.Enum.GetValues(typeof(Language)))
            {
                // A missing file throws here, outside the inner try, so the outer catch logs it
                // and isLoaded stays false.
                StreamReader reader = new(path[0] + "_" + lang.ToString() + path[1]);
                try
                {
                    while (!reader.EndOfStream)
                    {
                        string line = await reader.ReadLineAsync();
                        // Splits on the first comma only, so values may contain commas. A line
                        // with no comma or a repeated key throws; the inner catch logs it, and
                        // reading of that language's file ends.
                        int idx = line.IndexOf(',');
                        string key = line.Substring(0, idx);
                        string value = line.Substring(idx + 1);
                        dic[(int)lang].Add(key, value);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            isLoaded = true;
            if (key != null)
                SetText();
        }
        catch (Exception e)
        {
            Debug.Log("Locale Error!");
            Debug.Log(e);
        }
    }

    void SetText()
    {
        string result;
        if (args == null)
            result = dic[(int)GameConfig.instance.language.Value][key];
        else
        {
            Regex regex = new Regex("{}");
            result = dic[(int)GameConfig.instance.language.Value][key];
            for (int i = 0; i < args.Length; i++)
                result = regex.Replace(result, args[i], 1);
        }

        text.text = result.Replace("{br}", "\n");
    }

    public async void LoadLocalizeData()
    {
        Font font = await localeFont.GetFont();
        // Unity's null check is true once the object has been destroyed during the await, so
        // nothing is touched after destruction.
        if (m_gameObject == null)
            return;

        text.font = font;
        if(isLoaded && key != null && text != null)
            SetText();
    }

    private void OnDestroy() => localeFont.Release();
}
