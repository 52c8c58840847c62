/*
 * Switches the main game music between the normal and alert cues through a CRI Atom player with a
 * fader. alertNum counts alerts. A rise starts the alert cue when the count was zero and records
 * an alert, and a drop to zero fades back to the normal cue. Game start resets the count and plays
 * the normal cue. Detection, being downed and clearing all fade the music out and stop it.
 */
using UnityEngine;

public class MainGameBGM : MonoBehaviour
{
    [SerializeField] private GameEventAsset gameEvent;      // ゲームイベント
    [SerializeField] private CriAtomSource soundPlayer;
    private CriAtomExPlayer _player;

    [SerializeField] private int miliTimeFadeInOnAlert; 
    [SerializeField] private int miliTimeFadeInOffsetOnAlert; 
    [SerializeField] private int miliTimeFadeOutOnAlert; 
    [SerializeField] private int miliTimeFadeInOnAlertEnd; 
    [SerializeField] private int miliTimeFadeInOffsetOnAlertEnd; 
    [SerializeField] private int miliTimeFadeOutOnAlertEnd; 
    [SerializeField] private int miliTimeFadeOutOnGameEnd; 

    private int _alertNum;
    public int alertNum
    {
        set
        {
            // Alert runs before the new value is stored, so it sees the old count and switches cue
            // only when that count was zero. Every rise, even from 1 to 3, adds one to
            // TempAlertCount.
            if(value > _alertNum)
            {
                Alert();
            }
            _alertNum = value;
            // Any assignment of zero, even when the count was already zero, starts the normal cue
            // again.
            if(_alertNum == 0)
            {
                EndAlert();
            }

        }
        get
        {
            return _alertNum;
        }
    }

    void Awake()
    {
        _player = soundPlayer.player;
        // Attaching the fader lets the fade times set on this player take effect when cues change.
        _player.AttachFader();
    }
    private void OnGameStart()
    {
        // Writes the field directly so the setter does not trigger EndAlert and restart the music.
        _alertNum = 0;
        _player.ResetFaderParameters();
        soundPlayer.Play("BGM_MainGame");
    }
    private void OnGameEnd()
    {
        _player.SetFadeOutTime(miliTimeFadeOutOnGameEnd);
        soundPlayer.Stop();
    }

    private void OnEnable()
    {
        gameEvent.onGameStart += OnGameStart;      // ゲーム開始時のイベントに参加
        gameEvent.onPlayerDetected += OnGameEnd;   // プレイヤーが感知しているオブジェクトの数が増えた時のイベントに参加
        gameEvent.onPlayerDowned += OnGameEnd;     // プレイヤーが倒された時のイベントに参加
        gameEvent.onGameClear += OnGameEnd;        // ゲームクリア時のイベントに参加
    }

    private void OnDisable()
    {
        gameEvent.onGameStart -= OnGameStart;      // ゲーム開始時のイベントから離脱
        gameEvent.onPlayerDetected -= OnGameEnd;   // プレイヤーが感知しているオブジェクトの数が増えた時のイベントから離脱
        gameEvent.onPlayerDowned -= OnGameEnd;     // プレイヤーが倒された時のイベントから離脱
        gameEvent.onGameClear -= OnGameEnd;        // ゲームクリア時のイベントから離脱
    }

    private void Alert()
    {    
		if(_alertNum == 0)
        {
            // Fade lengths are in milliseconds and are divided by the time scale. At timeScale
            // 0.5, a 1000 ms setting becomes 2000.
            _player.SetFadeInTime((int)(miliTimeFadeInOnAlert / Time.timeScale));
            _player.SetFadeOutTime((int)(miliTimeFadeOutOnAlert / Time.timeScale));
            _player.SetFadeInStartOffset((int)(miliTimeFadeInOffsetOnAlert / Time.timeScale));
            _player.SetCue(CriAtom.GetAcb("BGM"), "BGM_MainGame_Alert");
            _player.Start();
        }
        StatisticsCounter.instance.AddValue("TempAlertCount", 1);
    }

    private void EndAlert()
    {
        _player.SetFadeInTime((int)(miliTimeFadeInOnAlertEnd / Time.timeScale));
        _player.SetFadeOutTime((int)(miliTimeFadeOutOnAlertEnd / Time.timeScale));
        _player.SetFadeInStartOffset((int)(miliTimeFadeInOffsetOnAlertEnd / Time.timeScale));
		_player.SetCue(CriAtom.GetAcb("BGM"), "BGM_MainGame");
        _player.Start();
    }

}
