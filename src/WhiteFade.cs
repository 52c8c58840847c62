/*
 * Fades a CanvasGroup along fadeCurve over fadeTime seconds. FadeIn reads the curve from 1 down to
 * 0 and ends at alpha 0; FadeOut reads it upward and ends at 1, whatever the curve's end values.
 */
using System.Collections;
using UnityEngine;

public class WhiteFade : MonoBehaviour
{
    [SerializeField] private CanvasGroup fade;
    [SerializeField] private float fadeTime;
    [SerializeField] private AnimationCurve fadeCurve;

    public IEnumerator FadeIn()
    {
        for (float i = fadeTime; i > 0; i -= Time.deltaTime)
        {
            fade.alpha = fadeCurve.Evaluate(i / fadeTime);
            yield return null;
        }
        fade.alpha = 0f;
    }

    public IEnumerator FadeOut()
    {
        for (float i = 0f; i < fadeTime; i += Time.deltaTime)
        {
            fade.alpha = fadeCurve.Evaluate(i / fadeTime);
            yield return null;
        }
        fade.alpha = 1f;
    }

}
