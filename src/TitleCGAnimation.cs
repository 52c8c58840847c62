/*
 * Bobs a RectTransform vertically around its starting position by sampling animationCurve over a
 * looping 0–1 time, scaled by moveRatio.
 */
using UnityEngine;

public class TitleCGAnimation : MonoBehaviour
{
    [SerializeField]
    private RectTransform _transform;
    private Vector3 basePos;
    [SerializeField]
    private float moveRatio;
    [SerializeField]
    private AnimationCurve animationCurve;
    [SerializeField]
    private float speed;
    private float time;

    void Awake() => basePos = _transform.localPosition;

    void Update()
    {
        _transform.localPosition = basePos + Vector3.up * animationCurve.Evaluate(time) * moveRatio;
        // speed is in cycles per second; subtracting 1 instead of resetting keeps the overshoot.
        time += Time.deltaTime * speed;
        if (time >= 1.0f) time--;
    }
}
