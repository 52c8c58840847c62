/*
 * Moves a set of door panels from inactivePos to activePos over activateTime when triggered,
 * spawning a particle at each. They return on scene load or when a collider tagged AreaRange
 * leaves this trigger, and activation happens once until that reset.
 */
using UnityEngine;
using System.Collections;

public class SensorDoor : MonoBehaviour
{
    [SerializeField]
    private CriAtomSource soundPlayer;
    [SerializeField]
    private Vector3 activePos;
    [SerializeField]
    private Vector3 inactivePos;
    private Transform[] doors;

    private bool isActive = false;
    [SerializeField]
    private float activateTime;

    [SerializeField]
    private GameObject activeParticle;

    void Awake()
    {
        doors = new Transform[transform.childCount];
        for (int i = 0; i < doors.Length; i++)
        {
            // Each child must have a child of its own; that grandchild is the panel that moves.
            doors[i] = transform.GetChild(i).GetChild(0);
            doors[i].localPosition = inactivePos;
        }
    }

    void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += Inactivate;
    }

    void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= Inactivate;
    }

    public void Activate()
    {
        if (isActive)
        {
            return;
        }

        StartCoroutine(Activation());
        isActive = true;

        soundPlayer.Play("SensorDoor");
    }
    IEnumerator Activation()
    {
        for (int i = 0; i < doors.Length; i++)
        {
            GameObject particle = Instantiate(activeParticle, doors[i].transform.parent);
            // Rotation is reset to world identity regardless of the parent's orientation.
            particle.transform.rotation = Quaternion.identity;
        }

        // Uses scaled time, so the slide slows or stops with timeScale.
        for (float nowTime = 0; nowTime < activateTime; nowTime += Time.deltaTime)
        {
            MoveDoors(Vector3.Lerp(inactivePos, activePos, nowTime / activateTime));
            yield return null;
        }

        MoveDoors(activePos);
    }
    void Inactivate()
    {
        // Stops a running slide first so it cannot overwrite the reset position.
        StopAllCoroutines();
        MoveDoors(inactivePos);
        isActive = false;
    }
    void MoveDoors(Vector3 pos)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            doors[i].localPosition = pos;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("AreaRange"))
        {
            return;
        }

        Inactivate();
    }

}
