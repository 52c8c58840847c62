/*
 * Handles hits on a breakable cauldron: IsDamagable filters out repeat and post-break hits, then
 * AddDamage subtracts damage and thickens the bubble effect. Above zero health it shakes and
 * bangs; at zero or below it shuts off the effects, spawns a burst and raises game clear. The
 * shake runs as a coroutine that first waits out the hit stop.
 */
using System.Collections;
using UnityEngine;

public class Cauldron : Obstacle
{
    [SerializeField]
    private GameEventAsset gameEvent;

    [SerializeField]
    private Collider physicsCollider;

    [SerializeField]
    private int health;

    [SerializeField]
    private ParticleSystem bubbleParticle;

    [SerializeField]
    private float multiplyBubble;

    [SerializeField]
    private ParticleSystem dustParticle;

    [SerializeField]
    private SpriteRenderer liquid;

    [SerializeField]
    private AnimationCurve shakeCurve;
    [SerializeField]
    private float shakePower;
    [SerializeField]
    private float shakeTime;

    [SerializeField]
    private float destroyDelay;

    /// <summary>
    /// Starts at int.MaxValue, so the first attack ID passed to IsDamagable is accepted unless it
    /// equals that value.
    /// </summary>
    private int lastHitAttackID = int.MaxValue;

    public override void AddDamage(Transform attacker, AttackParameterContainer attackParameter)
    {
        health -= attackParameter.damage;

        ParticleSystem.EmissionModule emission = bubbleParticle.emission;
        // The multiplier compounds on every hit: with 1.5, three hits raise the bubble rate to
        // 1.5^3, about 3.4 times its starting rate.
        emission.rateOverTimeMultiplier *= multiplyBubble;

        if (health > 0)
        {
            StartCoroutine(Shake(attackParameter));
            GenerateNoise();
            soundPlayer.Play("Cauldron_Bang");
        }
        else
        {
            bubbleParticle.enableEmission = false;
            dustParticle.enableEmission = false;
            liquid.enabled = false;

            // The burst is spawned under the cauldron to take its position, then detached so it no
            // longer follows the cauldron's transform.
            Instantiate(particle, transform).transform.parent = null;

            gameEvent.onGameClear?.Invoke();

            StatisticsCounter.instance.AddValue("DestroyCount", 1);

            soundPlayer.Play("Cauldron_Explosion");
        }
    }

    public override bool IsDamagable(int attackTempID)
    {
        // A broken cauldron and a repeat of the most recent attack ID are rejected, so one swing
        // damages only once and the cauldron breaks only once.
        if(health <= 0 || lastHitAttackID == attackTempID)
        {
            return false;
        }
        lastHitAttackID = attackTempID;
        return true;
    }

    private IEnumerator Shake(AttackParameterContainer attackParameter)
    {
        yield return new WaitForSeconds(attackParameter.waitHitStop);

        Vector3 tempPosition = transform.localPosition;

        for (float t = 0; t < shakeTime; t += Time.deltaTime)
        {
            // The divisor makes the shake stronger as health drops: with shakePower 6, health 3
            // gives a peak scale of 2 and health 1 gives 6. Health is read every frame, so a later
            // hit changes a running shake, and at zero or below the divisor is 10.
            transform.localPosition =
                tempPosition +
                new Vector3(Mathf.PerlinNoise(t / shakeTime, 0), 0, Mathf.PerlinNoise(0, t / shakeTime)) *
                shakeCurve.Evaluate(t / shakeTime) *
                shakePower / (health <= 0 ? 10 : health);

            yield return null;
        }

        transform.localPosition = tempPosition;
    }

    private IEnumerator ProcessDamage(Vector3 force, AttackParameterContainer attackParameter)
    {
        Rigidbody rd = GetComponent<Rigidbody>();
        rd.maxAngularVelocity = float.MaxValue;
        rd.isKinematic = false;
        rd.AddForce(force, ForceMode.VelocityChange);
        rd.AddTorque(transform.right * attackParameter.blowTorque, ForceMode.VelocityChange);

        yield return new WaitForSeconds(destroyDelay);

        Destroy(gameObject);
    }
}
