/*
 * Drives one menu canvas through fade-in, input waiting, fade-out, and then either closing itself
 * or opening a child canvas on top. Start disables the Menu and fades the CanvasGroup in with
 * ShowCanvas. ShowCanvas then starts the cancel coroutine stored in waitCancel and re-enables the
 * Menu, and HideCanvas undoes this in reverse. Opening a child loads a prefab through
 * Addressables, fades this canvas out, instantiates the child and subscribes to its onClosed. When
 * the child closes, the handle is released and this canvas fades back in. Closing fires onClosed
 * and destroys the whole root object.
 */
using System.Collections;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

/// <summary>
/// メニュー系CanvasオブジェクトのPrefabにアタッチしておくスクリプト
/// </summary>
public class BaseCanvas : MonoBehaviour
{
    /// <summary>
    /// Invoked by Resume after the fade-out and before the root is destroyed; a parent canvas hooks
    /// it in ViewCanvas.
    /// </summary>
    public Action onClosed;
    [SerializeField]
    protected float fadeTime = 0.1f;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    protected Menu menu;
    /// <summary>
    /// Set only at the end of ShowCanvas, and HideCanvas stops it, so hiding relies on a completed
    /// fade-in.
    /// </summary>
    protected Coroutine waitCancel;
    [SerializeField]
    private bool closeOnCancel = true;

    protected virtual void Awake()
    {
        if (menu == null)
        {
            // Falls back to a direct child named "Menu" when none is assigned in the Inspector.
            menu = transform.Find("Menu").GetComponent<Menu>();
        }
    }

    /// <summary>
    /// 決定ボタンと同じ挙動をするボタン用の処理
    /// </summary>
    public virtual async void CallCanvas(string addressName)
    {
        SoundManager.instance.Play("System", "OK");
        // Loading starts before the fade-out, so the two run at the same time.
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>(addressName);

        await HideCanvas(); // そのあとCanvas読み込み完了時までにCanvasがフェードアウト完了してなかったら時間ロス起き、くそだるってなったので完全に分離

        await ViewCanvas(handle);
    }

    /// <summary>
    /// キャンセルボタンと同じ挙動をするボタン用の処理
    /// </summary>
    public virtual async void Resume()
    {
        SoundManager.instance.Play("System", "Cancel");
        await HideCanvas();
        onClosed?.Invoke();

        // Destroys transform.root rather than this object, which takes the entire instantiated
        // prefab with it.
        Destroy(transform.root.gameObject);
    }

    /// <summary>
    /// 効果音が無効なときに鳴らす音を鳴らすのをボタンに設定できないので
    /// </summary>
    public virtual void Invalid() => SoundManager.instance.Play("System", "Invalid");

    protected virtual void Start()
    {
        menu.SetEnable(false);
        StartCoroutine(ShowCanvas());
    }

    /// <summary>
    /// キャンセルボタン等の入力待ち
    /// baseの処理よりも後に処理して欲しいボタン・フローがある場合は継承して使ってください
    /// </summary>
    protected virtual IEnumerator WaitCancelButton()
    {
        while (true)
        {
            yield return null;
            if (closeOnCancel && Input.GetButtonDown("Cancel"))
            {
                // One frame passes between the press and closing.
                yield return null;
                Resume();
            }
        }
    }

    /// <summary>
    /// シーン移行開始時に呼ぶ
    /// </summary>
    public virtual void ChangeScene(string sceneName)
    {
        if (AddressableSceneManager.instance.ChangeScene(sceneName) == true)
        {
            SoundManager.instance.Play("System", "Enter");
            StopAllCoroutines();
            menu.SetEnable(false); // シーン移行時には子Canvas(メニュー選択画面)が残るのを防ぐためのword
        }
    }

    /// <summary>
    /// Canvasを徐々に見えなくする
    /// </summary>
    protected IEnumerator HideCanvas()
    {
        // Input waiting stops before the fade, so Cancel is not read while fading.
        StopCoroutine(waitCancel);
        menu.SetEnable(false);
        // Unscaled time keeps the fade running when Time.timeScale is zero; for example, fadeTime
        // 0.1 with 0.02 s frames gives alphas 1.0, 0.8, 0.6, 0.4, 0.2, then 0.
        for (float i = fadeTime; i > 0.0f; i -= Time.unscaledDeltaTime)
        {
            canvasGroup.alpha = i / fadeTime;
            yield return null;
        }
        canvasGroup.alpha = 0.0f;
    }

    /// <summary>
    /// 新Canvasをインスタンス化
    /// 閉じられた時のイベント等をセットする
    /// </summary>
    private IEnumerator ViewCanvas(AsyncOperationHandle<GameObject> handle)
    {
        yield return handle;
        // The child's onClosed releases the handle and fades this canvas back in, so the asset
        // stays loaded until the child closes.
        Instantiate(handle.Result).GetComponent<BaseCanvas>().onClosed += () => 
        {
            Addressables.Release(handle);
            StartCoroutine(ShowCanvas());
        };
    }

    /// <summary>
    /// Canvasのメニューを表示
    /// </summary>
    protected IEnumerator ShowCanvas()
    {
        for (float i = 0.0f; i < fadeTime; i += Time.unscaledDeltaTime)
        {
            canvasGroup.alpha = i / fadeTime;
            yield return null;
        }
        canvasGroup.alpha = 1.0f;
        // Cancel input and menu navigation resume only after full opacity is reached.
        waitCancel = StartCoroutine(WaitCancelButton());
        menu.SetEnable(true);
    }
}
