/*
 * Handles an enemy being struck and reset. A hit is accepted once per attack ID. The enemy then
 * faces the attacker and loses its collider and patrol, hangs for the hit stop, is launched by the
 * attack's force and torque, emits noise and particles, and is deactivated after a delay. On scene
 * load the room always restores the enemy, but on room exit only a downed one is restored.
 * Entering or leaving an AreaRange trigger switches movement on or off.
 */
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour, IDamagable
{
    private Rigidbody _rigidbody;
    private EnemyMovement _enemyMovement;

    [SerializeField] private CriAtomSource soundPlayer;

    private Room room;

    private int health = 1;
    [SerializeField] private Collider physicsCollider;

    [SerializeField] private GameObject noise;
    [SerializeField] private float noiseLife;

    [SerializeField] private float destroyDelay;

    private int lastHitAttackID = int.MaxValue;

    [SerializeField] private GameObject hitParticle;

    [SerializeField] private Exclamation exclamation;

    private void Awake()
    {
        _enemyMovement = GetComponent<EnemyMovement>();
        _rigidbody = GetComponent<Rigidbody>();
        // Removes the spin cap so the blow torque is not clipped.
        _rigidbody.maxAngularVelocity = float.MaxValue;
    }

    private void Start()
    {
        // Expects the Room on the hierarchy root; the subscriptions below need it.
        room = transform.root.GetComponent<Room>();
        room.onSceneLoaded += ForceInitialize;
        room.onRoomExit += Initialize;
        room.onAlert += _enemyMovement.OnAlert;
    }

    /// <summary>
    /// Resets health, collider and physics and re-registers for alerts whatever the current state,
    /// reactivating the object if needed.
    /// </summary>
    private void ForceInitialize()
    {
        health = 1;
        physicsCollider.enabled = true;
        _rigidbody.isKinematic = true;
        _rigidbody.velocity = _rigidbody.angularVelocity = Vector3.zero;
        room.onAlert += _enemyMovement.OnAlert;
        _enemyMovement.isDetected = false;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        _enemyMovement.Initialize();
    }

    /// <summary>
    /// Only an enemy already deactivated by ProcessDamage gets the full reset. A live enemy only
    /// has its movement reinitialized, and that call does nothing while the enemy is detecting.
    /// </summary>
    private void Initialize()
    {
        if (!gameObject.activeSelf)
        {
            health = 1;
            physicsCollider.enabled = true;
            _rigidbody.isKinematic = true;
            _rigidbody.velocity = _rigidbody.angularVelocity = Vector3.zero;
            room.onAlert += _enemyMovement.OnAlert;
            _enemyMovement.isDetected = false;
            gameObject.SetActive(true);
        }
        _enemyMovement.Initialize();
    }

    public bool IsDamagable(int attackTempID)
    {
        // Blocks repeat hits from the same swing across several trigger steps. It also blocks any
        // hit while movement is disabled, which covers a downed enemy and one outside an
        // AreaRange.
        if (lastHitAttackID == attackTempID || !_enemyMovement.enabled)
        {
            return false;
        }
        lastHitAttackID = attackTempID;
        return true;
    }

    public void AddDamage(Transform attacker, AttackParameterContainer attackParameter)
    {
        health--;
        // After a reset the collider stays a trigger until the next AreaRange entry makes it solid
        // again.
        physicsCollider.isTrigger = true;
        physicsCollider.enabled = false;

        // The direction runs from attacker to enemy, so the launch pushes away from the attacker.
        var force = attackParameter.CalcForce(transform.position - attacker.position);
        // The attacker's rotation turned half a turn makes the enemy face the attacker.
        transform.rotation = attacker.rotation * Quaternion.AngleAxis(180.0f, Vector3.up);
        _enemyMovement.enabled = false;
        _enemyMovement.isActive = false;
        room.onAlert -= _enemyMovement.OnAlert;

        GetComponent<Animator>().SetTrigger("IsHit");
        StartCoroutine(ProcessDamage(force, attackParameter));

        StatisticsCounter.instance.AddValue("TempKillCount", 1);

        soundPlayer.Play("Enemy_Smashed");
    }

    /// <summary>
    /// The body stays kinematic through the hit stop so the enemy hangs still; impulse and spin are
    /// applied only afterwards.
    /// </summary>
    private IEnumerator ProcessDamage(Vector3 force, AttackParameterContainer attackParameter)
    {
        yield return new WaitForSeconds(attackParameter.waitHitStop);

        _rigidbody.isKinematic = false;
        _rigidbody.AddForce(force, ForceMode.Impulse);
        _rigidbody.AddTorque(transform.right * attackParameter.blowTorque, ForceMode.Impulse);

        // Withdraws this enemy's share of the counters it raised on detection and on its first
        // floor slap.
        if (_enemyMovement.isDetected)
        {
            _enemyMovement.AddAlertNum(-1);
        }
        if (_enemyMovement.alertCount > 0)
        {
            _enemyMovement.AddAlertingCount(-1);
        }

        if (!GameConfig.instance.mute.Value)
        {
            var noiseObject = Instantiate(noise, transform);
            // Detaching after spawning keeps the noise in place while the enemy flies off and is
            // deactivated.
            noiseObject.transform.parent = null;
            noiseObject.GetComponent<Noise>().life = noiseLife;
        }

        Instantiate(hitParticle, transform).transform.parent = null;

        exclamation.Inactive();

        yield return new WaitForSeconds(destroyDelay);

        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        // A downed enemy ignores area triggers, so it is not re-enabled mid-flight.
        if (health == 0 || !other.CompareTag("AreaRange"))
        {
            return;
        }

        _enemyMovement.enabled = true;

        if (physicsCollider.isTrigger)
        {
            physicsCollider.isTrigger = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (health == 0 || !other.CompareTag("AreaRange"))
        {
            return;
        }

        _enemyMovement.enabled = false;
    }

    private void AlertEnemy()
    {
        // Hands this enemy's transform to every room alert subscriber, which includes each enemy's
        // OnAlert.
        room.onAlert?.Invoke(transform);
    }
}
