/*
 * A hit on this destructible object hides its visual child, spawns particles, counts the
 * destruction, and may award a coin and emit a noise. Hits are taken only while the component is
 * enabled, and AreaRange entry or exit toggles that.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour, IDamagable
{
    [SerializeField] protected CriAtomSource soundPlayer;
    [SerializeField] private GameObject _object;
    [SerializeField] protected GameObject particle;
    [SerializeField] private string seName;
    [SerializeField] protected GameObject coin;
    [SerializeField] protected GameObject noise;
    [SerializeField] protected float noiseLife;

    public virtual void AddDamage(Transform attacker, AttackParameterContainer attackParameter)
    {
        _object.SetActive(false);
        Instantiate(particle, transform).transform.parent = null;
        StatisticsCounter.instance.AddValue("DestroyCount", 1);

        soundPlayer.Play(seName);

        GenerateCoin();
        GenerateNoise();
    }

    protected void GenerateCoin()
    {
        // The coin is optional; without one no reward is counted or played.
        if (coin == null)
        {
            return;
        }

        Instantiate(coin, transform.position, Quaternion.identity);
        var playerStatus = GameObject.FindWithTag("GameMaster").GetComponent<PlayerStatus>();
        playerStatus.AddCoin();

        soundPlayer.Play("Coin_Get");
    }

    protected void GenerateNoise()
    {
        if (GameConfig.instance.mute.Value)
        {
            return;
        }

        var noisePosRot = noise.transform;
        // The noise prefab's own position serves as an offset from this object, and its rotation
        // as the spawn rotation.
        var noiseObject = Instantiate(noise, transform.position + noisePosRot.position, noisePosRot.rotation);
        noiseObject.GetComponent<Noise>().life = noiseLife;
    }

    /// <summary>
    /// An object outside any AreaRange is disabled and so cannot be hit.
    /// </summary>
    public virtual bool IsDamagable(int attackTempID) => enabled;

    protected void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("AreaRange"))
        {
            enabled = true;
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("AreaRange"))
        {
            enabled = false;
        }
    }
}
