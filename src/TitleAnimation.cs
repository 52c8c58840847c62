/*
 * Pulses a UI element each frame to its base scale plus scaleRatio times the curve at a phase. The
 * phase advances by speed per second and wraps at 1, so speed 0.5 gives a 2 s cycle.
 */
using UnityEngine;

public class TitleAnimation : MonoBehaviour
{
    [SerializeField] private RectTransform _transform;
    private Vector3 baseScale;
    [SerializeField] private float scaleRatio;
    [SerializeField] private AnimationCurve animationCurve;
    [SerializeField] private float speed;
    private float time;

    private void Awake()
    {
        baseScale = _transform.localScale;
    }

    private void Update()
    {
        _transform.localScale = baseScale + Vector3.one * scaleRatio * animationCurve.Evaluate(time);
        time += Time.deltaTime * speed;
        if (time >= 1.0f) time--;
    }
}
