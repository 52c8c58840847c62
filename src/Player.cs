/*
 * Reads movement and attack input for the player character, turns it into Animator parameters and
 * facing, and resolves spear hits against IDamagable targets. Game events gate it: isActive is set
 * on game start and pause resume, and cleared on pause, detection, clear and downing. A scene load
 * resets attack and animation state. BeginAttack and EndAttack open and close the spear hit
 * window, AcceptCommands and RefuseCommands gate the attack trigger, and OnTriggerEnter acts only
 * inside an open window.
 */
using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour, IOpenable, IGettable
{
    private Transform _transform;
    private Animator _animator;
    [SerializeField]
    private GameEventAsset _gameEvent;

    [SerializeField]
    private CriAtomSource soundPlayer;
    private bool isNeutral = true;
    private bool isActive = false;
    [SerializeField]
    private float angleSpeed;
    private Vector2 dir;
    private bool commandAccepted = true;

    private bool isSpearHitBoxEnabled = false;
    private int currentAttackID = -1;
    private AttackParameterHolder attackParameterHolder;

    [SerializeField]
    private TrailRenderer spearTrail;

    void Awake()
    {
        _transform = this.transform;
        _animator = GetComponent<Animator>();
        attackParameterHolder = GetComponent<AttackParameterHolder>();
        isActive = false;
    }

    private void OnSceneLoaded()
    {
        isNeutral = true;
        commandAccepted = true;
        isSpearHitBoxEnabled = false;
        currentAttackID = -1;
        _animator.SetBool("IsDowned", false);
        _animator.Play("Idle@Loop");
        spearTrail.emitting = false;
    }
    private void OnGameStart()
    {
        isActive = true;
    }

    private void InactiveMe()
    {
        isActive = false;
        _animator.SetBool("IsNeutral", true);
        // Clears a queued attack so it cannot fire after control is lost.
        _animator.ResetTrigger("Attack");
    }

    private void OnTimeOver()
    {
        InactiveMe();
        _animator.SetBool("IsDowned", true);
        _animator.SetFloat("AnimateSpeed", 1.0f);
        spearTrail.emitting = false;

        StatisticsCounter.instance.AddValue("DownedCount", 1);

        // Cancels a pending hit stop, which is why AnimateSpeed is restored above.
        StopAllCoroutines();
    }
    private void OnPause()
    {
        isActive = false;
    }
    private void OnPauseResume()
    {
        isActive = true;
    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += OnSceneLoaded;
        _gameEvent.onGameStart += OnGameStart;
        _gameEvent.onPlayerDetected += InactiveMe;
        _gameEvent.onPlayerDowned += OnTimeOver;
        _gameEvent.onGameClear += InactiveMe;
        _gameEvent.onPause += OnPause;
        _gameEvent.onPauseResume += OnPauseResume;
    }

    void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= OnSceneLoaded;
        _gameEvent.onGameStart -= OnGameStart;
        _gameEvent.onPlayerDetected -= InactiveMe;
        _gameEvent.onPlayerDowned -= OnTimeOver;
        _gameEvent.onGameClear -= InactiveMe;
        _gameEvent.onPause -= OnPause;
        _gameEvent.onPauseResume -= OnPauseResume;
    }


    void Update()
    {
        // Also skips frames while AreaManager holds timeScale at 0 during a camera move.
        if (!isActive || Time.timeScale == 0)
        {
            return;
        }

        dir.y = Input.GetAxisRaw("Vertical");
        dir.x = Input.GetAxisRaw("Horizontal");

        // Only the dominant axis is kept, with ties going to vertical; input (0.6, -0.8) becomes
        // (0, -0.8) and faces -Z.
        if (Mathf.Abs(dir.y) >= Mathf.Abs(dir.x))
        {
            dir.x = 0;
        }
        else
        {
            dir.y = 0;
        }

        // The animator bool is written only when the neutral state flips.
        if (isNeutral != (dir == Vector2.zero))
        {
            isNeutral = !isNeutral;
            _animator.SetBool("IsNeutral", isNeutral);
        }
        if (!isNeutral && !_animator.GetBool("ControlLocked"))
        {
            _transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y), Vector3.up);
        }
        if (commandAccepted)
        {
            if (Input.GetButtonDown("Fire"))
            {
                _animator.SetTrigger("Attack");
            }
        }

    }

    private void AcceptCommands()
    {
        if (!isActive)
        {
            return;
        }

        commandAccepted = true;
    }
    private void RefuseCommands()
    {
        commandAccepted = false;
        _animator.ResetTrigger("Attack");
        _animator.ResetTrigger("Dash");
    }

    private void BeginAttack(int attackID)
    {
        if (!isActive)
        {
            return;
        }

        isSpearHitBoxEnabled = true;
        // A fresh temp ID per swing is what the hit check passes to the target's IsDamagable.
        attackParameterHolder.GetAttackParameter(attackID).GenerateTempID();
        currentAttackID = attackID;

        spearTrail.emitting = true;

        soundPlayer.Play("Player_Attack");
    }
    private void EndAttack(int attackID)
    {
        isSpearHitBoxEnabled = false;
        currentAttackID = -1;

        spearTrail.emitting = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Hits count only while a swing's window is open and the player is active; colliders on
        // layer 9 are ignored.
        if (!isSpearHitBoxEnabled || currentAttackID == -1 || !isActive || other.gameObject.layer == 9)
        {
            return;
        }

        // Searches the collider's parents, so any child collider of a damageable object counts.
        IDamagable hit = other.transform.GetComponentInParent<IDamagable>();

        if (hit == null)
        {
            return;
        }

        AttackParameterContainer attackParameter = attackParameterHolder.GetAttackParameter(currentAttackID);

        if (!hit.IsDamagable(attackParameter.tempID()))
        {
            return;
        }

        hit.AddDamage(_transform, attackParameter);

        StartCoroutine(WaitHitStop(attackParameter));

        soundPlayer.Play("Player_Attack_Hit");
    }
    /// <summary>
    /// Slows the animator to speedHitStop for waitHitStop seconds of scaled time, then restores
    /// normal speed.
    /// </summary>
    private IEnumerator WaitHitStop(AttackParameterContainer attackParameter)
    {
        _animator.SetFloat("AnimateSpeed", attackParameter.speedHitStop);

        yield return new WaitForSeconds(attackParameter.waitHitStop);

        _animator.SetFloat("AnimateSpeed", 1.0f);
    }

    public bool CanOpen()
    {
        // Interaction checks follow the same active flag as movement.
        return isActive;
    }
    public bool CanGet()
    {
        return isActive;
    }

    private void FootStep()
    {
        soundPlayer.Play("Player_Footsteps");
    }


}
