/*
 * Watches for a pause request while play is running. When one comes, it pauses this sound source
 * and spawns the pause canvas. Game start and resume start the watch and unpause the sound, while
 * detection, being downed, clearing and pausing stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pause : MonoBehaviour
{
    [SerializeField] private GameEventAsset _gameEvent;
    [SerializeField] private GameObject pauseCanvas;
    [SerializeField] private CriAtomSource soundPlayer;

    /// <summary>
    /// Gates only pausing on focus loss; the Pause button works whatever this holds.
    /// </summary>
    public bool isPausable = false;

    private bool isApplicationFocused = true;

    private void StartWaitPause()
    {
        StartCoroutine(WaitPause());
        soundPlayer.Pause(false);
    }
    private void StopWaitPause()
    {
        // Ends WaitPause along with any other coroutine this component runs.
        StopAllCoroutines();
    }

    private void Awake()
    {
        isApplicationFocused = Application.isFocused;
    }

    private void OnEnable()
    {
        _gameEvent.onGameStart += StartWaitPause;
        _gameEvent.onPlayerDetected += StopWaitPause;
        _gameEvent.onPlayerDowned += StopWaitPause;
        _gameEvent.onGameClear += StopWaitPause;
        _gameEvent.onPause += StopWaitPause;
        _gameEvent.onPauseResume += StartWaitPause;
    }

    private void OnDisable()
    {
        _gameEvent.onGameStart -= StartWaitPause;
        _gameEvent.onPlayerDetected -= StopWaitPause;
        _gameEvent.onPlayerDowned -= StopWaitPause;
        _gameEvent.onGameClear -= StopWaitPause;
        _gameEvent.onPause -= StopWaitPause; _gameEvent.onPauseResume -= StartWaitPause;
    }

    private IEnumerator WaitPause()
    {
        // Keeps waiting until the Pause button is pressed, or until the window loses focus while
        // isPausable is true.
        while((!Input.GetButtonDown("Pause")) && (isApplicationFocused || !isPausable))
        {
            yield return null;
        }
        soundPlayer.Pause(true);
        Instantiate(pauseCanvas);// ゲームを再開するかリスタートするかを選択するポーズ用のCanvasを生成する
        // The coroutine ends here; StartWaitPause must run again to watch for the next pause.
        yield return null;
    }

    private void OnApplicationFocus(bool focus)
    {
        isApplicationFocused = focus;
    }
}
