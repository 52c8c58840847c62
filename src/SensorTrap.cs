/*
 * When a Player-tagged collider enters, activates the linked door every time, but spawns the
 * detect particle and plays the sound only on the first entry, since the particle is kept.
 */
using UnityEngine;

public class SensorTrap : MonoBehaviour
{
    [SerializeField]
    private CriAtomSource soundPlayer;
    [SerializeField]
    private SensorDoor connectedDoor;
    [SerializeField]
    private GameObject DetectParticle;

    private GameObject currentParticle;

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        connectedDoor.Activate();

        if (currentParticle != null)
        {
            return;
        }
        currentParticle = Instantiate(DetectParticle, transform);

        soundPlayer.Play("SensorTrap");
    }

}
