/*
 * Adds a full-screen CG viewer and a costume toggle to the base menu canvas. LoadCG loads the
 * sprite whose address ends in 'B' or 'A' according to the costume flag, and pauses cancel input
 * and menu navigation. It then fades the image in, waits for Cancel or Fire, fades it out,
 * releases the asset and restores input. ToggleCostume flips the flag and raises onToggle for
 * listeners.
 */
using System.Collections;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.UI;

public class GalleryCanvas : BaseCanvas
{
    [SerializeField]
    private Image cg;
    private bool costume;
    public System.Action<bool> onToggle;

    protected override void Awake()
    {
        base.Awake();
        costume = GameConfig.instance.costume.Value;
    }

    public async void LoadCG(string asset)
    {
        SoundManager.instance.Play("System", "OK");
        AsyncOperationHandle<Sprite> handle = Addressables.LoadAssetAsync<Sprite>(asset + (costume ? 'B' : 'A'));
        StopCoroutine(waitCancel);
        menu.SetEnable(false);

        await handle.Task;

        cg.sprite = handle.Result;
        cg.SetNativeSize();
        await ShowCG(FadeMode.FadeIn);
        await WaitCG();
        await ShowCG(FadeMode.FadeOut);
        cg.sprite = null;
        Addressables.Release(handle);
        waitCancel = StartCoroutine(WaitCancelButton());
        menu.SetEnable(true);
    }

    IEnumerator ShowCG(FadeMode mode)
    {
        Color color = cg.color;
        // Uses scaled Time.deltaTime, so this fade follows Time.timeScale.
        for (float i = 0; i < fadeTime; i += Time.deltaTime)
        {
            color.a = (mode == FadeMode.FadeOut ? fadeTime - i : i) / fadeTime;
            cg.color = color;
            yield return null;
        }
        color.a = mode == FadeMode.FadeOut ? 0.0f : 1.0f;
        cg.color = color;
    }

    IEnumerator WaitCG()
    {
        do
        {
            yield return null;
        } while (!Input.GetButtonDown("Cancel") && !Input.GetButtonDown("Fire"));

        yield return null;

        SoundManager.instance.Play("System", "Cancel");
    }

    /// <summary>
    /// costume ? repair : originalの順
    /// </summary>
    public void ToggleCostume()
    {
        SoundManager.instance.Play("System", "Toggle");
        // Only the local flag changes; GameConfig's costume value is not written here.
        costume = !costume;
        onToggle?.Invoke(costume);
    }
}
