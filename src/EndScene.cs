/*
 * Runs the ending once the scene has loaded: it loads and shows the ending image, plays a jingle,
 * fades the cover image out and waits for a Fire press before returning to Title. A press counts
 * only after timeStandbyWaitKey seconds, timed from the start of the fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;

public class EndScene : MonoBehaviour
{
    [SerializeField]
    private Image CG;
    [SerializeField]
    private Image Fade;

    [SerializeField]
    private AssetReference loadCG;

    [SerializeField]
    private float fadeTime;
    [SerializeField]
    private float timeStandbyWaitKey;
    private bool isEndable = false;

    private void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += MainLoop;
    }

    private void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= MainLoop;
        Addressables.Release(CG.sprite);
    }

    private async void MainLoop()
    {
        // The loaded sprite is released when the scene goes away.
        CG.sprite = await Addressables.LoadAssetAsync<Sprite>(loadCG);

        SoundManager.instance.Play("Jingle", "Clear_AllLevel");
        // Started without waiting, so the standby timer runs alongside the fade.
        StartCoroutine(WaitTime());
        await FadeIn();

        await WaitKey();

        AddressableSceneManager.instance.ChangeScene("Title");
    }

    private IEnumerator FadeIn()
    {
        Color color = Fade.color;

        for (float i = fadeTime; i > 0; i -= Time.deltaTime)
        {
            // Alpha falls linearly from 1, so with fadeTime 2 it is 0.5 after one second.
            color.a = i / fadeTime;
            Fade.color = color;

            yield return null;
        }

        color.a = 0.0f;
        Fade.color = color;
    }

    private IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(timeStandbyWaitKey);
        isEndable = true;
    }

    private IEnumerator WaitKey()
    {
        // Only a press on a frame after isEndable turns true ends the wait.
        while(!(Input.GetButtonDown("Fire") && isEndable))
        {
            yield return null;
        }
    }
}
