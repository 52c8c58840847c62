/*
 * Picks a level's clear badge from string statistics: sprites[2] for a MANIAC no-kill no-alert
 * clear, sprites[1] for a CASUAL one, and sprites[0] when the Difficulty stat is anything but "-".
 * Otherwise the badge is made fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearBadge : MonoBehaviour
{
    [SerializeField] Image badge;
    [SerializeField] Sprite[] sprites;
    [SerializeField] int levelNum;

    private void Awake()
    {
        if (StatisticsCounter.instance.GetValue($"{levelNum}NokillNoalertMANIAC") == "True")
        {
            badge.sprite = sprites[2];
        }
        else if (StatisticsCounter.instance.GetValue($"{levelNum}NokillNoalertCASUAL") == "True")
        {
            badge.sprite = sprites[1];
        }
        else if (StatisticsCounter.instance.GetValue($"{levelNum}Difficulty") != "-")
        {
            badge.sprite = sprites[0];
        }
        else
        {
            badge.color = new(0, 0, 0, 0);
        }
    }
}
