/*
 * Drives one level's flow: on scene load it plays the intro fades, then raises onGameStart and
 * starts the timer. On detection or downing it stops the timer and shows a defeat image, and on
 * clear it runs a slow-motion beat before the result canvas. It also feeds play time and continue
 * counts into StatisticsCounter, and OnGameEnd picks the next scene when the player leaves the
 * level.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class GameMaster : MonoBehaviour
{
    [SerializeField]
    private WhiteFade guiCanvas;
    [SerializeField]
    private GameObject gameoverCGCanvas;
    [SerializeField]
    public int levelNum;
    [SerializeField]
    private ScoreThresholdAsset scoreThreshold;
    [SerializeField]
    private WhiteFade whiteFade;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private float waitGameStart;
    [SerializeField]
    private float delayGameStart;
    [SerializeField]
    private float timeScaleOnGameClear;
    [SerializeField]
    private float timeSlow;
    [SerializeField]
    private float waitDisplayGameClearCanvas;
    [SerializeField]
    private GameObject gameClearCanvas;
    [SerializeField]
    private float waitDisplayGameoverCGCanvas;

    [SerializeField]
    private GameEventAsset _gameEvent;

    [SerializeField]
    private Timer timer;

    private float timeStartPlay;
    private bool isContinued = false;

    /// <summary>
    /// Set by GetSceneNameOnRestart so that the following unload flips the temp stats.
    /// </summary>
    private bool restartFlg = false;

    void OnSceneLoaded()
    {
        timeStartPlay = Time.unscaledTime;

        StartCoroutine(StartGame());
    }
    void OnSceneUnloaded()
    {
        // Awake zeroes timeStartPlay, so an unload before any scene load records no play time.
        if (timeStartPlay > 0)
        {
            StatisticsCounter.instance.AddValue("TempPlayTime", Time.unscaledTime - timeStartPlay);
        }

        if (restartFlg)
        {
            StatisticsCounter.instance.FlipTempStats();
        }
    }
    public string GetSceneNameOnRestart()
    {
        restartFlg = true;

        return $"Level{levelNum}";
    }

    private void OnPlayerDetected()
    {
        OnGameOver();
        StartCoroutine(DisplayGameoverCGCanvas("A"));
    }
    private void OnPlayerDowned()
    {
        OnGameOver();
        SoundManager.instance.Play("Jingle", "Down");
        StartCoroutine(DisplayGameoverCGCanvas("B"));
    }

    private void OnGameOver()
    {
        timer.isActive = false;
        // Marks that a defeat happened; the next StartGame counts it as a continue.
        if (!isContinued)
        {
            isContinued = true;
        }


    }
    private void OnGameClear()
    {
        timer.isActive = false;

        StartCoroutine(GameClear());
    }

    void Awake()
    {
        // Maps the zero-based level number to a letter from code point 65: level 0 shows "LEVEL
        // A", level 2 shows "LEVEL C".
        levelText.text = "LEVEL " + char.ConvertFromUtf32(65 + levelNum);
        timeStartPlay = 0.0f;
    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += OnSceneLoaded;
        AddressableSceneManager.instance.onSceneUnloaded += OnSceneUnloaded;
        _gameEvent.onPlayerDetected += OnPlayerDetected;
        _gameEvent.onPlayerDowned += OnPlayerDowned;
        _gameEvent.onGameClear += OnGameClear;
    }
    void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= OnSceneLoaded;
        AddressableSceneManager.instance.onSceneUnloaded -= OnSceneUnloaded;
        _gameEvent.onPlayerDetected -= OnPlayerDetected;
        _gameEvent.onPlayerDowned -= OnPlayerDowned;
        _gameEvent.onGameClear -= OnGameClear;
    }
    public void OnGameEnd()
    {
        if (StatisticsCounter.instance.GetValue("GalleryUnlocked") == "false")
        {
            // The gallery unlocks only when slots 0 to 3 all have a difficulty other than "-": the
            // first "-" breaks out to the main menu, while reaching i == 3 without one switches to
            // the End scene.
            for (int i = 0; i < 4; i++)
            {
                if (StatisticsCounter.instance.GetValue($"{i}Difficulty") == "-")
                {
                    break;
                }
                else if (i == 3)
                {
                    StatisticsCounter.instance.SetValue("GalleryUnlocked", true);

                    AddressableSceneManager.instance.ChangeScene("End");
                    return;
                }
            }
        }
        AddressableSceneManager.instance.ChangeScene("MainMenu");
    }


    IEnumerator StartGame()
    {
        SoundManager.instance.Play("Jingle", "StartLevel");
        // The GUI fade runs alongside, while the white fade is awaited before the delay and the
        // start event.
        StartCoroutine(guiCanvas.FadeIn());
        if (isContinued)
        {
            StatisticsCounter.instance.AddValue("TempContinueCount", 1);
        }

        yield return StartCoroutine(whiteFade.FadeIn());

        yield return new WaitForSeconds(delayGameStart);

        _gameEvent.onGameStart?.Invoke();
        StartCoroutine(guiCanvas.FadeOut());

        timer.isActive = true;
    }

    private IEnumerator DisplayGameoverCGCanvas(string defeatCGPattern)
    {
        GameOverCGCanvas _gameoverCGCanvas = Instantiate(gameoverCGCanvas).GetComponent<GameOverCGCanvas>();

        // The image key is one-based, so levelNum 0 loads "1"; pattern "A" comes from detection
        // and "B" from downing.
        _gameoverCGCanvas.LoadCG((levelNum + 1).ToString(), defeatCGPattern);

        yield return new WaitForSeconds(waitDisplayGameoverCGCanvas);

        StartCoroutine(guiCanvas.FadeIn());

        SoundManager.instance.Play("Jingle", "GameOver");

        _gameoverCGCanvas.Display();
    }
    IEnumerator GameClear()
    {
        Time.timeScale = timeScaleOnGameClear;

        // A realtime wait makes the slow-motion period last timeSlow seconds whatever
        // timeScaleOnGameClear is; the later wait uses scaled time again.
        yield return new WaitForSecondsRealtime(timeSlow);

        Time.timeScale = 1.0f;

        yield return new WaitForSeconds(waitDisplayGameClearCanvas);
        StartCoroutine(guiCanvas.FadeIn());

        SoundManager.instance.Play("Jingle", "Clear_Level");

        GameClearCanvas gameClear = Instantiate(gameClearCanvas).GetComponent<GameClearCanvas>();
        gameClear.DisplayResult(levelNum, scoreThreshold);

    }


}
