/*
 * Tracks which area of a grid the player is in, keyed by an "x/z" string ID. SetCheckPoint records
 * the new retry point, sets the acid level from the entered Room, pauses time and starts a camera
 * slide; the camera coroutine then unpauses. Each scene load puts the spawned player back at the
 * last retry point, and the area collider is live from game start until detection or downing.
 */
using System.Collections;
using UnityEngine;

public class AreaManager : MonoBehaviour
{
    [SerializeField]
    private GameEventAsset _gameEvent;
    [SerializeField]
    private AcidManager _acidManager;
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private Collider areaCollider;
    [SerializeField]
    private Vector3 areaOffset;
    [SerializeField]
    private Transform startPosition;
    [SerializeField]
    private GameObject player;
    private Rigidbody _player;
    private Vector3 cameraOrigin;
    [SerializeField]
    private float moveCameraTime;
    [SerializeField]
    private AnimationCurve moveCurve;

    private string currentAreaID;
    private Transform retryPosition;

    private Room preRoom;
    private Room currentRoom;

    void Awake()
    {
        if (_player == null)
        {
            // The player prefab is spawned once as a child of this object, and its Rigidbody is
            // kept for repositioning.
            _player = Instantiate(player, startPosition.position, startPosition.rotation, transform).GetComponent<Rigidbody>();
        }
        currentAreaID = "0/0";
        retryPosition = startPosition;

        cameraOrigin = _camera.transform.position;

        areaCollider.enabled = false;
    }

    void OnGameOver()
    {
        areaCollider.enabled = false;
    }

    void InitializePosition()
    {
        _player.position = retryPosition.position;
        _player.rotation = retryPosition.rotation;
    }
    void EnableCollider()
    {
        areaCollider.enabled = true;
    }
    void OnEnable()
    {
        _gameEvent.onPlayerDetected += OnGameOver;
        _gameEvent.onPlayerDowned += OnGameOver;
        AddressableSceneManager.instance.onSceneLoaded += InitializePosition;
        _gameEvent.onGameStart += EnableCollider;
    }

    void OnDisable()
    {
        _gameEvent.onPlayerDetected -= OnGameOver;
        _gameEvent.onPlayerDowned -= OnGameOver;
        AddressableSceneManager.instance.onSceneLoaded -= InitializePosition;
        _gameEvent.onGameStart -= EnableCollider;
    }

    public void SetCheckPoint(string id, Transform position)
    {
        // Re-entering the same area does nothing, so the pause and camera move happen only on a
        // real change.
        if (id == currentAreaID)
        {
            return;
        }

        currentAreaID = id;
        retryPosition = position;
        StartCoroutine(MoveCamera());

        Room nextRoom = position.root.GetComponent<Room>();

        SetAcidDensity(nextRoom);

        // preRoom trails currentRoom by one change and is read before the shift below; no exit is
        // raised for the room being entered.
        if (preRoom != null && preRoom != nextRoom)
        {
            preRoom.onRoomExit?.Invoke();
        }
        preRoom = currentRoom;
        currentRoom = nextRoom;

        Time.timeScale = 0.0f;
        _gameEvent.onPause?.Invoke();
    }

    private void SetAcidDensity(Room room)
    {
        _acidManager.SetRoomAcidDensity(room.acidDensity);
    }

    private IEnumerator MoveCamera()
    {
        Vector3 from  = _camera.transform.position;
        // The ID must be two integers joined by '/', or int.Parse throws; "2/1" with areaOffset
        // (10,0,8) and origin (0,5,-3) targets (20, from.y, 5).
        string[] index = currentAreaID.Split('/');
        Vector3 to    = new Vector3(cameraOrigin.x + areaOffset.x * int.Parse(index[0]), from.y, cameraOrigin.z + areaOffset.z * int.Parse(index[1]));

        // Unscaled time is needed because SetCheckPoint set timeScale to 0, so scaled delta would
        // not advance.
        for (float nowTime = 0; nowTime < moveCameraTime; nowTime += Time.unscaledDeltaTime)
        {
            _camera.transform.position = Vector3.Lerp(from, to, moveCurve.Evaluate(nowTime / moveCameraTime));
            yield return null;
        }

        _camera.transform.position = to;
        Time.timeScale = 1.0f;
        _gameEvent.onPauseResume?.Invoke();
    }
}
