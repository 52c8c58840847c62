/*
 * Lets the player cycle game speed through gameSpeedRatio with the C-Button, with index 0 as
 * normal speed that hides the FastWinds effect and Cancel as a shortcut back to it. Input is
 * accepted from game start and refused on clear and pause. Resuming reapplies the chosen speed,
 * and detection or downing force index 0.
 */
using UnityEngine;

public class HighSpeedGamePlay : MonoBehaviour
{
    [SerializeField]
    private GameEventAsset _gameEvent;
    private FastWinds fastWinds;
    [SerializeField]
    private float[] gameSpeedRatio;
    private int index;

    private bool isActive = false;


    void Init()
    {
        isActive = false;
        index = 0;
        if (fastWinds == null)
        {
            // Looked up under the object tagged "Timer" on the first scene load and cached for
            // later ones.
            fastWinds = GameObject.FindWithTag("Timer").GetComponentInChildren<FastWinds>();
        }
        fastWinds.enabled = false;
    }
    void EnableGameSpeed()
    {
        // AreaManager sets timeScale to 1 just before raising onPauseResume, so the selected ratio
        // is reapplied here.
        AcceptInput();

        Time.timeScale = gameSpeedRatio[index];
    }
    void DisableGameSpeed()
    {
        RefuseInput();

        index = 0;
        Time.timeScale = gameSpeedRatio[index];
        fastWinds.enabled = false;
    }

    void AcceptInput()
    {
        isActive = true;
    }
    void RefuseInput()
    {
        isActive = false;
    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += Init;
        _gameEvent.onGameStart += AcceptInput;
        _gameEvent.onGameClear += RefuseInput;
        _gameEvent.onPause += RefuseInput;
        _gameEvent.onPauseResume += EnableGameSpeed;
        _gameEvent.onPlayerDetected += DisableGameSpeed;
        _gameEvent.onPlayerDowned += DisableGameSpeed;
    }
    void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= Init;
        _gameEvent.onGameStart -= AcceptInput;
        _gameEvent.onGameClear -= RefuseInput;
        _gameEvent.onPause -= RefuseInput;
        _gameEvent.onPauseResume -= EnableGameSpeed;
        _gameEvent.onPlayerDetected -= DisableGameSpeed;
        _gameEvent.onPlayerDowned -= DisableGameSpeed;
    }

    void Update()
    {
        if (!isActive)
        {
            return;
        }

        if (Input.GetButtonDown("C-Button"))
        {
            // Wraps around; with ratios [1, 2, 4] and index 2, a press goes back to 0.
            // gameSpeedRatio needs at least one entry.
            index = (index + 1) % gameSpeedRatio.Length;
            Time.timeScale = gameSpeedRatio[index];

            if (index == 0)
            {
                fastWinds.enabled = false;
                SoundManager.instance.Play("InGameSE","WindReset");
            }
            else
            {
                fastWinds.enabled = true;
                SoundManager.instance.Play("InGameSE","FastWind");
            }

        }

        if (Input.GetButtonDown("Cancel"))
        {
            if (index != 0)
            {
                index = 0;
                Time.timeScale = gameSpeedRatio[index];
                fastWinds.enabled = false;
                SoundManager.instance.Play("InGameSE","WindReset");
            }
        }

    }


}
