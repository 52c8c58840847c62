/*
 * Walks a patrol that loops through a list of legs; each leg turns to a heading, walks a distance
 * and then waits. Along the way the enemy looks for the player through a forward box cast and, in
 * maniac mode, a view cone while the player is inside its trigger. Noises and room alerts also
 * count as sightings. A sighting turns the enemy toward the target, locks it in the detected state
 * and raises the shared alert tally; in classic mode it also fires the player-detected event. Game
 * events are heard only while the component is enabled, which Enemy toggles on AreaRange entry and
 * exit.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using TMPro;

public class EnemyMovement : MonoBehaviour, IDetectable
{
    private Transform _transform;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Rigidbody _rigidbody;
    private Animator _animator;

    [SerializeField] private GameEventAsset _gameEvent;
    [SerializeField] private CriAtomSource soundPlayer;
    private AcidManager _acidManager;
    private MainGameBGM _mainGameBGM;
    /// <summary>
    /// Finds the manager on the GameMaster-tagged object on first use and caches it; Enemy pairs
    /// each +1 here with a -1 when hit.
    /// </summary>
    public void AddAlertingCount(int value)
    {
        if(_acidManager == null)
        {
            _acidManager = GameObject.FindWithTag("GameMaster").GetComponent<AcidManager>();
        }
        _acidManager.numAlertingCount += value;
    }

    /// <summary>
    /// Uses the same lazy lookup for the music's alert tally, raised on each detection.
    /// </summary>
    public void AddAlertNum(int value)
    {
        if (_mainGameBGM == null)
        {
            _mainGameBGM = GameObject.FindWithTag("GameMaster").GetComponent<MainGameBGM>();
        }
        _mainGameBGM.alertNum += value;
    }

    /// <summary>
    /// Each entry is one leg: x and y give the ground heading, z the distance to walk and w the
    /// seconds to wait on arrival.
    /// </summary>
    [SerializeField] private Vector4[] destinationsList;
    private int idx;
    private Quaternion targetRotation;
    private float remainingDistance;
    [SerializeField] private float angleSpeed;
    [SerializeField] private float moveSpeed;
    private float remainingWaitTime;

    [SerializeField] private Transform boxCastOrigin;
    [SerializeField] private Vector3 boxHalfExtents;
    [SerializeField] private LayerMask layerMask;
    private RaycastHit hit;

    [SerializeField] private float viewAngle;

    private Vector3 preDir;

    [SerializeField] private int detectWait;

    /// <summary>
    /// While set, patrol and further detection stop until Initialize clears it.
    /// </summary>
    [System.NonSerialized] public bool isDetected = false;
    /// <summary>
    /// Counts floor slaps; only the first one adds to the shared alerting count.
    /// </summary>
    [System.NonSerialized] public int alertCount = 0;

    [SerializeField] private Transform clubTip;
    [SerializeField] private ParticleSystem clubParticle;
    [SerializeField] private GameObject slapParticle;
    [SerializeField] private Exclamation exclamation;

    /// <summary>
    /// Cleared on a hit or at game end and set by Initialize; alerts and delayed detections are
    /// ignored while it is false.
    /// </summary>
    public bool isActive = false;

    private void Awake()
    {
        _transform = transform;
        _rigidbody = GetComponent<Rigidbody>();
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Faces the first leg and records that pose as the reset pose; the component starts disabled
    /// and inactive.
    /// </summary>
    private void Start()
    {
        idx = 0;
        SetDestination();
        _rigidbody.rotation = targetRotation;
        initialPosition = _rigidbody.position;
        initialRotation = _rigidbody.rotation;
        enabled = false;
        isDetected = false;
        alertCount = 0;
        isActive = false;
    }

    private void OnGameOver()
    {
        enabled = false;
        if (_animator.GetBool("IsWalk"))
        {
            _animator.SetBool("IsWalk", false);
        }
        _animator.SetBool("IsGameEnd", true);
        isActive = false;
    }
    private void OnGameClear()
    {
        enabled = false;
        _animator.SetBool("IsDeath", true);
        exclamation.Inactive();
        clubParticle.enableEmission = false;
        isActive = false;
    }

    /// <summary>
    /// Subscribing only while enabled means enemies outside any AreaRange ignore these events.
    /// </summary>
    private void OnEnable()
    {
        _gameEvent.onAlert += OnDetectPlayer;
        _gameEvent.onPlayerDetected += OnGameOver;
        _gameEvent.onPlayerDowned += OnGameOver;
        _gameEvent.onGameClear += OnGameClear;
    }
    private void OnDisable()
    {
        _gameEvent.onAlert -= OnDetectPlayer;
        _gameEvent.onPlayerDetected -= OnGameOver;
        _gameEvent.onPlayerDowned -= OnGameOver;
        _gameEvent.onGameClear -= OnGameClear;
    }

    /// <summary>
    /// A live enemy in mid-detection keeps its state. Otherwise the pose, patrol index, counters
    /// and animation are restored and the enemy becomes active.
    /// </summary>
    public void Initialize()
    {
        if (gameObject.activeSelf && isDetected)
        {
            return;
        }
        _rigidbody.position = initialPosition;
        _rigidbody.rotation = initialRotation;
        preDir = Vector3.up;
        idx = 0;
        alertCount = 0;
        SetDestination();
        isDetected = false;
        _animator.SetBool("IsWalk", false);
        _animator.SetBool("IsGameEnd", false);
        _animator.Play("idle");
        exclamation.Inactive();
        isActive = true;
    }

    /// <summary>
    /// Each step either turns toward the leg's heading or, once it faces it, checks for the player
    /// and then walks, waits or advances to the next leg.
    /// </summary>
    private void FixedUpdate()
    {
        if (isDetected)
        {
            return;
        }

        // Turning finishes before walking starts; RotateTowards lands on the target once it is
        // within one step's angle.
        if (targetRotation != _rigidbody.rotation)
        {
            _rigidbody.MoveRotation(Quaternion.RotateTowards(_transform.rotation, targetRotation, angleSpeed * Time.deltaTime));
        }
        else
        {
            DetectPlayer();

            if (remainingDistance != 0f)
            {
                if (!_animator.GetBool("IsWalk"))
                {
                    _animator.SetBool("IsWalk", true);
                }

                // The last partial step covers exactly what remains. Example: speed 2 with 0.02 s
                // steps moves 0.04 per step, so 0.03 left ends in one step.
                if (moveSpeed * Time.fixedDeltaTime >= remainingDistance)
                {
                    _rigidbody.MovePosition(_transform.position + _transform.forward * remainingDistance);
                    remainingDistance = 0f;
                }
                else
                {
                    _rigidbody.MovePosition(_transform.position + _transform.forward * moveSpeed * Time.fixedDeltaTime);
                    remainingDistance -= moveSpeed * Time.fixedDeltaTime;
                }
            }
            else if (remainingWaitTime > 0f)
            {
                if (_animator.GetBool("IsWalk"))
                {
                    _animator.SetBool("IsWalk", false);
                }
                remainingWaitTime -= Time.fixedDeltaTime;
            }
            else
            {
                // Wraps back to the first leg after the last one.
                idx = (idx + 1) % destinationsList.Length;
                SetDestination();
            }
        }
    }

    private void SetDestination()
    {
        // Only the heading's direction matters; its length is ignored.
        targetRotation = Quaternion.LookRotation(new Vector3(destinationsList[idx].x, 0f, destinationsList[idx].y));
        remainingDistance = destinationsList[idx].z;
        remainingWaitTime = destinationsList[idx].w;
    }

    private void DetectPlayer()
    {
        // Spirit mode turns this sight check off.
        if (GameConfig.instance.spirit.Value)
        {
            return;
        }

        // Sweeps forward without a range limit; only a Player-tagged first hit counts, so blockers
        // on the mask hide the player.
        if (!Physics.BoxCast(boxCastOrigin.position,
            boxHalfExtents,
            _transform.forward,
            out hit,
            Quaternion.identity,
            float.PositiveInfinity,
            layerMask))
        {
            return;
        }

        if (hit.transform.CompareTag("Player"))
        {
            OnDetectPlayer(hit.transform);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // This second route works only in maniac mode. The player is seen if a ray reaches it
        // first and its level direction is within viewAngle degrees of forward.
        if (!enabled || isDetected || !GameConfig.instance.isManiac.Value || GameConfig.instance.spirit.Value)
        {
            return;
        }

        if (!other.CompareTag("Player"))
        {
            return;
        }

        Vector3 direction = other.transform.position - boxCastOrigin.position;

        if (!Physics.Raycast(boxCastOrigin.position, direction, out hit, float.PositiveInfinity, layerMask))
        {
            return;
        }

        if (!hit.transform.CompareTag("Player"))
        {
            return;
        }

        // Flattening the direction ignores height when measuring the angle.
        direction.y = 0f;

        if (Vector3.Angle(_transform.forward, direction) < viewAngle)
        {
            OnDetectPlayer(other.transform);
        }
    }

    public void OnAlert(Transform target)
    {
        // Unlike OnDetectPlayer this reacts at once and skips the enabled check, so enemies
        // outside any area still respond.
        if (isDetected || !isActive)
        {
            return;
        }
        Vector3 dir = target.position - _transform.position;
        dir.y = 0f;

        _transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        _animator.SetTrigger("IsDetected");

        isDetected = true;
        exclamation.Active();

        AddAlertNum(1);

        soundPlayer.Play("Enemy_Detect");

        if (!GameConfig.instance.classic.Value)
        {
            return;
        }

        StatisticsCounter.instance.AddValue("MissCount", 1);
        _gameEvent.onPlayerDetected?.Invoke();
    }

    public async void OnDetectPlayer(Transform target)
    {
        // Waits detectWait milliseconds, then re-checks because the enemy may have been hit,
        // disabled or already have detected something meanwhile.
        await UniTask.Delay(detectWait);

        if (!enabled || isDetected || !isActive)
        {
            return;
        }

        Vector3 dir = target.position - _transform.position;
        dir.y = 0f;

        _transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        _animator.SetTrigger("IsDetected");

        isDetected = true;
        exclamation.Active();

        AddAlertNum(1);

        soundPlayer.Play("Enemy_Detect");

        if (!GameConfig.instance.classic.Value)
        {
            return;
        }

        StatisticsCounter.instance.AddValue("MissCount", 1);
        _gameEvent.onPlayerDetected?.Invoke();
    }

    public void OnSlapFloor()
    {
        // Only the first slap while alertCount is zero joins the shared alerting count.
        if(alertCount == 0)
        {
            AddAlertingCount(1);
        }
        alertCount++;

        Instantiate(slapParticle, clubTip.position, Quaternion.identity);

        // The particle appears even when disabled; the sound plays only while enabled.
        if (!enabled)
        {
            return;
        }
        soundPlayer.Play("Enemy_Slap");
    }

    private void FootStep()
    {
        if (enabled)
        {
            soundPlayer.Play("Footsteps");
        }
    }
}
