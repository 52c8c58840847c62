/*
 * A door that opens for a coin cost. It fades a price panel in while an IOpenable is inside its
 * trigger, and fades it out when that collider leaves or the door opens.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class CoinDoor : Door
{
    [SerializeField]
    private CanvasGroup canvas;

    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private int needCoin;

    [SerializeField]
    private float floatingSpeed;

    private void Awake()
    {
        canvas.alpha = 0;

        // At least two digits: 5 shows "05" and 120 shows "120".
        text.text = needCoin.ToString("00");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isWork)
        {
            return;
        }

        if (other.GetComponent<IOpenable>() == null)
        {
            return;
        }

        // Stops any running fade so the in and out fades never fight; each fade starts from the
        // current alpha, so reversing mid-fade is smooth.
        StopAllCoroutines();
        StartCoroutine(FloatInCanvas());
    }

    private void OnTriggerExit(Collider other)
    {
        if (!isWork)
        {
            return;
        }

        if (other.GetComponent<IOpenable>() == null)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(FloatOutCanvas());
    }

    protected override bool CanOpen()
    {
        PlayerStatus playerStatus = GameObject.FindWithTag("GameMaster").GetComponent<PlayerStatus>();

        return playerStatus.UseCoin(needCoin);
    }

    protected override void Open()
    {
        // Stopping coroutines before base.Open keeps the door's own opening coroutine alive; after
        // opening, isWork is false, so the trigger handlers no longer stop it.
        StopAllCoroutines();
        StartCoroutine(FloatOutCanvas());

        base.Open();
    }

    private IEnumerator FloatInCanvas()
    {
        float alpha = canvas.alpha;

        while(alpha < 1.0f)
        {
            canvas.alpha = alpha;
            yield return null;

            // floatingSpeed is alpha per second, so 2 makes a full fade take 0.5 s.
            alpha += floatingSpeed * Time.deltaTime;
        }

        canvas.alpha = 1.0f;
    }

    private IEnumerator FloatOutCanvas()
    {
        float alpha = canvas.alpha;

        while (alpha > 0.0f)
        {
            canvas.alpha = alpha;
            yield return null;

            alpha -= floatingSpeed * Time.deltaTime;
        }

        canvas.alpha = 0.0f;
    }
}
