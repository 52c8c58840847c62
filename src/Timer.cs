/*
 * Counts elapsed play time only while isActive is set and shows it as
 * minutes;seconds.milliseconds.
 */
using UnityEngine;
using TMPro;

public class Timer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    private float time;
    [System.NonSerialized] public bool isActive = false;

    public float GetTime()
    {
        return time;
    }

    public void Awake()
    {
        time = 0;
		SetText();
    }

    private void SetText()
    {
		// Minutes are not wrapped into hours, so 125.25 seconds prints "02;05.250".
		text.text = Mathf.Floor(time / 60).ToString("00") + ";" + Mathf.Floor(time % 60).ToString("00") + "." + Mathf.Floor((time % 1) * 1000).ToString("000");
    }

    private void Update()
    {
        if(!isActive)
        {
            return;
        }
        time += Time.deltaTime;
        SetText();
    }
}
