/*
 * A door that slides to openTo along a curve once both the colliding IOpenable and the door's
 * CanOpen agree. Subclasses override CanOpen, and opening clears isWork, so it happens only once.
 */
using System.Collections;
using UnityEngine;

public class Door : MonoBehaviour
{
    [SerializeField]
    private CriAtomSource soundPlayer;

    [SerializeField]
    private Vector3 openTo;

    [SerializeField]
    private AnimationCurve openCurve;

    [SerializeField]
    private float openTime;

    [SerializeField]
    private ParticleSystem openParticle;

    protected bool isWork = true;

    private void Start()
    {
        openParticle.enableEmission = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(!isWork)
        {
            return;
        }

        var key = collision.transform.GetComponent<IOpenable>();
        if (key == null)
        {
            return;
        }

        // The door's CanOpen runs only when the key allows it, so subclass overrides are called
        // only then.
        if (key.CanOpen() && CanOpen())
        {
            Open();
        }
    }

    protected virtual bool CanOpen()
    {
        // The base door never opens.
        return false;
    }

    protected virtual void Open()
    {
        isWork = false;
        StartCoroutine(OpenDoor());
    }

    private IEnumerator OpenDoor()
    {
        soundPlayer.Play("Door_Open");
        openParticle.enableEmission = true;
        Vector3 from = transform.localPosition;

        for (float t = 0; t < openTime; t += Time.deltaTime)
        {
            // Moves from the start position toward openTo by the curve value at t/openTime, then
            // snaps to openTo after the loop.
            transform.localPosition = Vector3.Lerp(from, openTo, openCurve.Evaluate(t / openTime));

            yield return null;
        }

        transform.localPosition = openTo;
        openParticle.enableEmission = false;
    }
}
