/*
 * Pauses the game while this canvas is active. Start sets time scale to 0, pauses the "InGame"
 * sound category and raises onPause, and OnDisable undoes this. A scene-unload notice is
 * subscribed in Awake and removed in OnDestroy. It marks the canvas so that disabling it during an
 * unload resumes the sound but leaves time scale at 0 and skips onPauseResume.
 */
using System.Collections;
using UnityEngine;

public class PauseCanvas : BaseCanvas
{
    [SerializeField] private GameEventAsset _gameEvent;
    private bool isSceneUnloading = false;

    protected override void Awake()
    {
        base.Awake();
        AddressableSceneManager.instance.onSceneUnloaded += OnSceneUnload;
    }

    protected override void Start()
    {
        Pause();
        SoundManager.instance.Play("System", "OK");
        base.Start();
    }

    private void OnDisable()
    {
        ResumePause();
    }

    private void OnDestroy()
    {
        AddressableSceneManager.instance.onSceneUnloaded -= OnSceneUnload;
    }

    private void OnSceneUnload() => isSceneUnloading = true;

    private void Pause()
    {
        Time.timeScale = 0f;
        CriAtomExCategory.Pause("InGame", true);
        _gameEvent.onPause?.Invoke();
    }

    private void ResumePause()
    {
        CriAtomExCategory.Pause("InGame", false);
        // The sound category is unpaused even when this early return is taken, because that call
        // comes first.
        if (isSceneUnloading) return;
        Time.timeScale = 1f;
        _gameEvent.onPauseResume?.Invoke();
    }

    public override void Resume()
    {
        base.Resume();
    }

    public void RestartScene(string sceneName)
    {
        // The scene to load is asked of the GameMaster component on the object tagged GameMaster.
        var gameMaster = GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>();
        ChangeScene(gameMaster.GetSceneNameOnRestart());
    }

    protected override IEnumerator WaitCancelButton()
    {
        yield return null; // ビルド時におなじキーでDisableしてしまう場合がある
        while (true)
        {
            if (Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel"))
            {
                yield return null; // ビルド時におなじキーでDisableしてしまう場合がある
                Resume();
            }
            yield return null;
        }
    }
}
