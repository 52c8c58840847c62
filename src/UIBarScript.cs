using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gauge that shows a ratio from 0 to 1 as the fill of its bar image.
/// </summary>
public class UIBarScript : MonoBehaviour
{
    [SerializeField] private Image bar;

    public void UpdateValue(float value)
    {
        bar.fillAmount = Mathf.Clamp01(value);
    }
}
