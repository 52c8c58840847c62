/*
 * Accumulates acid damage each frame while a round is running and raises onPlayerDowned once the
 * total passes life. It reads the density from AcidManager and sends damage over life to the life
 * bar. It switches on at onGameStart and off on detection, downing or clear, and a scene load
 * zeroes both damage and bar.
 */
using UnityEngine;

public class AcidDamager : MonoBehaviour
{
    [SerializeField]
    private GameEventAsset gameEvent;
    [SerializeField]
    private AcidManager acidManager;
    [SerializeField]
    private UIBarScript lifeBar;
    [SerializeField]
    private float life; float damageTaken;
    [SerializeField]
    private float coefLifeOnCasual;
    [SerializeField]
    private float coefDamage;
    private bool isActive = false;

    void Awake()
    {
        // Runs once per instance, so casual mode scales life a single time; life 10 with
        // coefLifeOnCasual 0.5 gives 5.
        life *= GameConfig.instance.isManiac.Value ? 1.0f : coefLifeOnCasual;
    }

    void OnSceneLoaded()
    {
        damageTaken = 0;
        lifeBar.UpdateValue(0);
        isActive = false;
    }
    private void OnGameStart()
    {
        isActive = true;
    }
    private void OnGameEnd()
    {
        isActive = false;
    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += OnSceneLoaded;
        gameEvent.onGameStart += OnGameStart;
        gameEvent.onPlayerDetected += OnGameEnd;
        gameEvent.onPlayerDowned += OnGameEnd;
        gameEvent.onGameClear += OnGameEnd;
    }
    void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= OnSceneLoaded;
        gameEvent.onGameStart -= OnGameStart;
        gameEvent.onPlayerDetected -= OnGameEnd;
        gameEvent.onPlayerDowned -= OnGameEnd;
        gameEvent.onGameClear -= OnGameEnd;
    }

    void Update()
    {
        if (!isActive)
        {
            return;
        }

        // Damage per second is density times coefDamage; density 2, coef 0.5 and a 0.02 s frame
        // add 0.02.
        damageTaken += acidManager.targetAcidDensity * coefDamage * Time.deltaTime; 

        if (damageTaken > life)
        {
            gameEvent.onPlayerDowned?.Invoke();
        }
        lifeBar.UpdateValue(damageTaken / life);
    }

}
