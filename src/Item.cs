/*
 * Spins a pickup each frame. When a collider whose IGettable allows it touches the pickup, its key
 * goes to the player status and it destroys itself. A breakable item can instead be smashed by an
 * attack, which hides it and stops both pickup and further smashing while the object remains.
 */
using UnityEngine;

public class Item : MonoBehaviour, IDamagable
{
    [SerializeField] private CriAtomSource soundPlayer;
    private bool isActive = true;
    [SerializeField] private string key;
    [SerializeField] private float rotateSpeed;
    [SerializeField] private ParticleSystem particle;
    [SerializeField] private GameObject getParticle;

    [SerializeField] private bool isBreakable;
    [SerializeField] private GameObject destroyParticle;
    [SerializeField] private string destroySEName;
 

    public void Dispose()
    {
        isActive = false;
        particle.Stop();
        Destroy(gameObject);
    }

    private void Update()
    {
        transform.rotation *= Quaternion.AngleAxis(rotateSpeed * Time.deltaTime, Vector3.up);
    }

    public bool IsDamagable(int attackTempID)
    {
        // Ignores the attack ID, so any swing breaks a breakable item until AddDamage clears the
        // flag.
        return isBreakable;
    }

    public void AddDamage(Transform attacker, AttackParameterContainer attackParameter)
    {
        // Smashing hides the item and turns off breaking and collecting.
        GetComponent<Renderer>().enabled = false;
        isBreakable = false;
        isActive = false;
        Instantiate(destroyParticle, transform.parent);
        soundPlayer.Play(destroySEName);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isActive)
        {
            return;
        }

        IGettable gettable = other.GetComponent<IGettable>();

        if (gettable == null)
        {
            return;
        }

        if (gettable.CanGet())
        {
            // Expects the player status on the GameMaster-tagged object.
            var playerStatus = GameObject.FindWithTag("GameMaster").GetComponent<PlayerStatus>();
            playerStatus.ItemGet(key);
            
            // Spawned under the parent so it outlives the Destroy call that follows.
            Instantiate(getParticle, transform.parent);

            soundPlayer.Play("Item_Get");
            Dispose();
        }
    }
}
