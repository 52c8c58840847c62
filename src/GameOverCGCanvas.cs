/*
 * Shows the game-over picture and waits for a button press. LoadCG fetches the defeat and give-up
 * sprites through Addressables. Display reveals the canvas, fades the wait overlay away and polls
 * for Fire. On defeat, a press opens the retry/exit menu; exiting raises the give-up event, which
 * swaps in the give-up picture, fades again and waits for a press that changes to Title. Loading
 * any scene destroys this canvas and its menu.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public class GameOverCGCanvas : MonoBehaviour
{
    [SerializeField] private GameEventAsset _gameEvent;
    private Canvas _canvas;

    [SerializeField] private Image cg;
    [SerializeField] private Image wait;
    [SerializeField] private float fadeWaitOnDefeat;
    [SerializeField] private float fadeWaitOnGiveup;
    [SerializeField] private GameObject gameOverMenu;
    private GameObject _gameOverMenu;
    private Sprite defeatCG;
    private Sprite giveupCG;
    private bool flgGiveUp;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _canvas.enabled = false;
    }

    /// <summary>
    /// The returned task is not awaited, so the handler returns at OnGameGiveUp's first await, by
    /// which time flgGiveUp is already set.
    /// </summary>
    private void CallOnGiveUp() => OnGameGiveUp();
    private async UniTask OnGameGiveUp()
    {
        flgGiveUp = true;
        cg.sprite = giveupCG;
        await Fadeout(fadeWaitOnGiveup);
        StartCoroutine(WaitKey());
    }

    private void DisposeMe()
    {
        if (_gameOverMenu != null)
        {
            Destroy(_gameOverMenu);
        }
        Destroy(gameObject);
    }

    private void OnEnable()
    {
        _gameEvent.onGameGiveUp += CallOnGiveUp;
        AddressableSceneManager.instance.onSceneLoaded += DisposeMe;
    }

    private void OnDisable()
    {
        _gameEvent.onGameGiveUp -= CallOnGiveUp;
        AddressableSceneManager.instance.onSceneLoaded -= DisposeMe;

        // Releases both loaded sprites, the defeat and the give-up one.
        Addressables.Release(defeatCG);
        Addressables.Release(giveupCG);
    }

    public async UniTask Display()
    {
        _canvas.enabled = true;
        await Fadeout(fadeWaitOnDefeat);

        StartCoroutine(WaitKey());
    }

    /// <summary>
    /// Example: number "2" and pattern "b" load "Defeat_2b", and the give-up picture is "Defeat_5"
    /// plus the same pattern.
    /// </summary>
    public async UniTask LoadCG(string number, string pattern)
    {
        string key = "Defeat_" + number + pattern;
        cg.sprite = defeatCG = await Addressables.LoadAssetAsync<Sprite>(key);
        giveupCG = await Addressables.LoadAssetAsync<Sprite>("Defeat_5" + pattern);
    }

    /// <summary>
    /// Fades the overlay from opaque to clear: with waitTime 2, alpha is 0.75 after 0.5 s, and a
    /// waitTime of 0 clears it at once.
    /// </summary>
    private System.Collections.IEnumerator Fadeout(float waitTime)
    {
        Color color = wait.color;
        for (float i = waitTime; i > 0; i -= Time.deltaTime)
        {
            color.a = i / waitTime;
            wait.color = color;
            yield return null;
        }

        color.a = 0;
        wait.color = color;
    }

    private System.Collections.IEnumerator WaitKey()
    {
        while (true)
        {
            yield return null;
            if (Input.GetButtonDown("Fire"))
            {
                if (!flgGiveUp) // ゲームオーバーだったら
                {
                    // もう一回／ゲームに戻るかの選択画面を表示する
                    _gameOverMenu = Instantiate(gameOverMenu);
                    _gameOverMenu.GetComponent<BaseCanvas>().onClosed += StartWaitKey;
                    // Stops this polling loop while the menu is open; the menu's onClosed calls
                    // StartWaitKey to resume it.
                    StopAllCoroutines();
                }
                else // あきらめたんだったら
                {
                    // If the scene change is refused, the loop keeps polling and a later press
                    // tries again.
                    if (AddressableSceneManager.instance.ChangeScene("Title"))
                        StopAllCoroutines();
                }
            }
        }
    }

    private void StartWaitKey()
    {
        if (!flgGiveUp) StartCoroutine(WaitKey());
    }
}

public class GameOverMenuCanvas : BaseCanvas
{
    [SerializeField] private GameEventAsset _gameEvent;

    public void Retry()
    {
        menu.SetEnable(false);
        AddressableSceneManager.instance.DummyLoad();
        SoundManager.instance.Play("System", "Enter");
    }

    public async void Exit()
    {
        menu.SetEnable(false);
        SoundManager.instance.Play("Jingle", "GameOver_Exit");

        // Raising give-up before onClosed lets a listener on the same event asset set its give-up
        // flag first, so its StartWaitKey does not restart the defeat loop.
        _gameEvent.onGameGiveUp?.Invoke();
        await HideCanvas();
        onClosed?.Invoke();
        Destroy(transform.root.gameObject);
    }
}
