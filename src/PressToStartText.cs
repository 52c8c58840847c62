/*
 * Blinks the text by running its alpha along blinkCurve, one pass from curve time 0 to 1 per
 * cycle. Blinking starts at rate blinkTimeScale[0] when a scene loads. A Fire press asks for
 * MainMenu, and only if that is accepted restarts the blink at blinkTimeScale[1] with a sound.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class PressToStartText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    private Color color;
    [SerializeField] private float[] blinkTimeScale = new float[2];
    [SerializeField] private AnimationCurve blinkCurve;

    private void Awake()
    {
        color = text.color;
    }

    private void StartBlink()
    {
        StartCoroutine(Blink(blinkTimeScale[0]));
    }

    private void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += StartBlink;
    }
    private void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= StartBlink;
    }

    private IEnumerator Blink(float timeScale)
    {
        while (true)
        {
            // timeScale is cycles per second, so 2 gives a 0.5 s blink.
            for (float i = 0; i < 1f; i += Time.deltaTime * timeScale)
            {
                color.a = blinkCurve.Evaluate(i);
                text.color = color;
                yield return null;
            }

            color.a = blinkCurve.Evaluate(1f);
            text.color = color;
            yield return null;
        }
    }

    void Update()
    {
        if (Input.GetButtonDown("Fire"))
        {
            if (!AddressableSceneManager.instance.ChangeScene("MainMenu")) return;
            StopAllCoroutines();
            StartCoroutine(Blink(blinkTimeScale[1]));
            SoundManager.instance.Play("System", "Enter_Title");
        }
    }
}
