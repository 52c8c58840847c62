/*
 * Writes one StatisticsCounter value into a text field on wake or when Display is called,
 * formatted by its type. Int is parsed and reprinted with format, Bool is normalised to True or
 * False, String is copied as stored, and Time turns seconds into a clock string.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class PlayDataValue : MonoBehaviour
{
    public enum statType
    {
        Int,
        Time,
        Bool,
        String
    }

    [SerializeField] protected TextMeshProUGUI value;
    [SerializeField] protected string key;
    [SerializeField] protected string format;
    [SerializeField] protected statType type;

    private void Awake()
    {
        Display();
    }

    public void Display()
    {
        switch (type)
        {
            case statType.Int:
                value.text = int.Parse(StatisticsCounter.instance.GetValue(key)).ToString(format);
                break;
            case statType.Time:
                TimeSpan ts = TimeSpan.FromSeconds(float.Parse(StatisticsCounter.instance.GetValue(key), CultureInfo.InvariantCulture));
                // Only format's first character matters here, so it must not be empty: 3725.5 s
                // gives "01:02;05.500" with a leading h, otherwise "02;05.500".
                if (format[0] == 'h')
                {
                    value.text = (ts.Days * 24 + ts.Hours).ToString("00") + ":" + ts.Minutes.ToString("00") + ";" + ts.Seconds.ToString("00") + "." + ts.Milliseconds.ToString("000");
                }
                else
                {
                    value.text = ts.Minutes.ToString("00") + ";" + ts.Seconds.ToString("00") + "." + ts.Milliseconds.ToString("000");
                }
                break;
            case statType.Bool:
                value.text = bool.Parse(StatisticsCounter.instance.GetValue(key)).ToString();
                break;
            case statType.String:
                value.text = StatisticsCounter.instance.GetValue(key);
                break;
        }
    }
}
