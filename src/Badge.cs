/*
 * On wake, sets the badge image's alpha to half of an integer statistic, so 0 hides it and 2 shows
 * it fully.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Badge : MonoBehaviour
{
    [SerializeField] private string statsKey;
    [SerializeField] private Image badgeImage;

    private void Awake()
    {
        int achievement = int.Parse(StatisticsCounter.instance.GetValue(statsKey));
        Color color = badgeImage.color;
        color.a = achievement / 2f;
        badgeImage.color = color;
    }
}
