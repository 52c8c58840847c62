/*
 * Shows a count as at least two digits, so 7 shows as "07". A rise tints the text activeColor for
 * targetTime seconds before Update restores the color from Awake; a drop or an equal value changes
 * only the digits.
 */
using TMPro;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Color activeColor;
    [SerializeField] private float targetTime = 0.8f;

    private Color color;

    private int value;
    private float time;

    public void SetValue(int newValue)
    {
        if (value < newValue)
        {
            time = targetTime;
            text.color = activeColor;
        }
        value = newValue;
        text.text = value.ToString("00");
    }

    private void Awake()
    {
        color = text.color;
    }

    private void Update()
    {
        if (time == 0) return;

        time -= Time.deltaTime;
        if (time <= 0)
        {
            text.color = color;
            time = 0;
        }
    }
}
