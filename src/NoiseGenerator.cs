/*
 * Plays a sound and spawns a noise with a set life when the player enters this trigger, unless
 * mute mode is on.
 */
using UnityEngine;

public class NoiseGenerator : MonoBehaviour
{
    [SerializeField] private CriAtomSource soundPlayer;
    [SerializeField] private GameObject noise;
    [SerializeField] private float noiseLife;

    private void OnTriggerEnter(Collider other)
    {
        if (GameConfig.instance.mute.Value)
        {
            return;
        }

        if (!other.CompareTag("Player"))
        {
            return;
        }
        soundPlayer.Play("NoiseGenerator");

        var noiseObject = Instantiate(noise, transform);
        // Detaching keeps the noise in place, independent of this object.
        noiseObject.transform.parent = null;
        noiseObject.GetComponent<Noise>().life = noiseLife;
    }
}
