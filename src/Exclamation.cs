/*
 * Shows a marker that slides from fromPos to its placed position and fades in over activateTime,
 * following two curves. Inactive hides it and stops the animation at any point.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class Exclamation : MonoBehaviour
{
    [SerializeField] private Transform origin;
    [SerializeField] private Vector3 fromPos;
    private Vector3 toPos;
    private Quaternion rotation;

    private Renderer _renderer;
    private TextMeshPro text;
    private Color color;

    [SerializeField] private float activateTime;
    [SerializeField] private AnimationCurve alphaCurve;
    [SerializeField] private AnimationCurve positionCurve;

    private void Awake()
    {
        // The scene position is the end of the slide, and the rotation is stored so the marker can
        // be set back upright.
        toPos = transform.localPosition;
        rotation = transform.rotation;
        _renderer = GetComponent<Renderer>();
        text = GetComponent<TextMeshPro>();
        _renderer.enabled = false;
        color = text.color;
    }

    public void Active()
    {
        _renderer.enabled = true;
        StartCoroutine(Activation());
    }

    public void Inactive()
    {
        StopAllCoroutines();
        _renderer.enabled = false;
    }

    private IEnumerator Activation()
    {
        // Resetting origin and restoring the stored rotation keep the marker level however the
        // enemy has turned.
        origin.rotation = Quaternion.identity;
        transform.rotation = rotation;
        for (float i = 0f; i < activateTime; i += Time.deltaTime)
        {
            // Progress runs from 0 to 1; LerpUnclamped lets curve values above 1 overshoot the
            // end.
            transform.localPosition = Vector3.LerpUnclamped(fromPos, toPos, positionCurve.Evaluate(i / activateTime));
            color.a = alphaCurve.Evaluate(i / activateTime);
            text.color = color;
            yield return null;
        }
        // Snaps to the final pose, since the loop stops short of the end.
        transform.localPosition = toPos;
        color.a = 1.0f;
        text.color = color;
    }
}
