/*
 * Computes the acid density the player is exposed to from three parts: the current room's base
 * value, a dilution total that grows per potion, and an alert term that rises while enemies are
 * alerting and decays otherwise. Every change goes through ApplyAcidDensity, which publishes the
 * clamped sum in targetAcidDensity for AcidDamager to read. The alert term only updates in Update
 * between a scene load and a game over or clear.
 */
using UnityEngine;
using System;

public class AcidManager : MonoBehaviour
{
    [SerializeField]
    private GameEventAsset gameEvent;
    private bool isActive = false;

    [NonSerialized]
    public float targetAcidDensity;
    [SerializeField]
    private Vector2 clampAcidDensity;
    private float roomAcidDensity;

    [SerializeField]
    private float deluteAcidDensityPerPotion;
    private float delutedAcidDensity;

    private int _numAlertingCount;
    public int numAlertingCount
    {
        get { return _numAlertingCount; }
        set { _numAlertingCount = value; }
    }
    
    private float alertAcidDensity;
    [SerializeField]
    private float coefAlertAcidDensity;
    [SerializeField]
    private float maxAlertAcidDensityPerCount;
    [SerializeField]
    private float coefDeluteAlertAcidDensity;

    public void SetRoomAcidDensity(float value)
    {
        roomAcidDensity = value;
        ApplyAcidDensity();
    }
    public void DeluteAcidDensity()
    {
        delutedAcidDensity += deluteAcidDensityPerPotion;
        ApplyAcidDensity();
    }

    void CalcAlertAcidDensity()
    {
        // Rises by coefAlertAcidDensity per alerting enemy per second, capped at the upper clamp;
        // coef 0.2, two alerts and a 0.5 s frame add 0.2. Once at the cap, neither branch runs
        // while alerts continue.
        if (_numAlertingCount > 0 && alertAcidDensity < clampAcidDensity.y)
        {
            alertAcidDensity += coefAlertAcidDensity * _numAlertingCount * Time.deltaTime ;
            if (alertAcidDensity > clampAcidDensity.y )
            {
                alertAcidDensity = clampAcidDensity.y;
            }
        }
        else if (_numAlertingCount == 0)
        {
            alertAcidDensity -= coefDeluteAlertAcidDensity * Time.deltaTime ;
            if (alertAcidDensity < clampAcidDensity.x)
            {
                alertAcidDensity = clampAcidDensity.x;
            }
        }

        ApplyAcidDensity();
    }

    void ApplyAcidDensity()
    {
        // Room 3, diluted 1, alert 0.5 with clamp (0, 5) gives 2.5; heavy dilution can push the
        // sum below clampAcidDensity.x, where it is held.
        targetAcidDensity = Mathf.Clamp(roomAcidDensity - delutedAcidDensity + alertAcidDensity, clampAcidDensity.x, clampAcidDensity.y);
    }

    void OnGameOver()
    {
        isActive = false;
    }
    void OnGameClear()
    {
        // Zeroed without reapplying, and clearing isActive stops Update from recomputing it.
        targetAcidDensity = 0.0f;
        isActive = false;
    }

    void OnSceneLoaded()
    {
        // Only the alert part is reset here; room and dilution values carry over.
        _numAlertingCount = 0;
        alertAcidDensity = 0.0f;
        ApplyAcidDensity();

        isActive = true;

    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += OnSceneLoaded;
        gameEvent.onPlayerDetected += OnGameOver;
        gameEvent.onPlayerDowned += OnGameOver;
        gameEvent.onGameClear += OnGameClear;
    }
    private void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= OnSceneLoaded;
        gameEvent.onPlayerDetected -= OnGameOver;
        gameEvent.onPlayerDowned -= OnGameOver;
        gameEvent.onGameClear -= OnGameClear;
    }
    void Update()
    {
        if (isActive)
        {
            CalcAlertAcidDensity();
        }
    }

}
