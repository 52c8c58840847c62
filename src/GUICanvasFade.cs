/*
 * Dims a CanvasGroup to alpha 0.1 while the Player is above a viewport height, and restores it to
 * 1 below that. fadeRatio is both the fade target and the state flag. Update starts a fade only
 * when that target flips, and stops any running fade first so the two coroutines never both change
 * alpha.
 */
using System.Collections;
using UnityEngine;

public class GUICanvasFade : MonoBehaviour
{
    private float fadeRatio = 1f;
    private Transform player;
    private Camera _camera;
    [SerializeField] private float FadePointY;
    [SerializeField] private CanvasGroup fade;
    [SerializeField] private float fadeSpeed;

    public IEnumerator FadeIn()
    {
        // Moves alpha by fadeSpeed per second until it passes the target, then snaps to the target
        // exactly.
        while (fade.alpha > fadeRatio)
        {
            fade.alpha -= fadeSpeed * Time.deltaTime;
            yield return null;
        }
        fade.alpha = fadeRatio;
    }

    public IEnumerator FadeOut()
    {
        while (fade.alpha < fadeRatio)
        {
            fade.alpha += fadeSpeed * Time.deltaTime;
            yield return null;
        }
        fade.alpha = fadeRatio;
    }

    private void Start()
    {
        player = GameObject.FindWithTag("Player").GetComponent<Transform>();
        _camera = Camera.main;
    }

    private void Update()
    {
        // Viewport y runs from 0 at the bottom of the screen to 1 at the top.
        if (_camera.WorldToViewportPoint(player.position).y > FadePointY)
        {
            if (Mathf.Approximately(fadeRatio, 1f)) // 1だと色が付く
            {
                fadeRatio = 0.1f;
                StopAllCoroutines();
                StartCoroutine(FadeIn());
            }
        }
        else
        {
            if (Mathf.Approximately(fadeRatio, 0.1f))
            {
                fadeRatio = 1f;
                StopAllCoroutines();
                StartCoroutine(FadeOut());
            }
        }
    }
}
