/*
 * A spreading noise ring grows from zero scale at spreadSpeed and fades by alphaCurve over life
 * seconds. It alerts any IDetectable it touches, giving its own position as the target, and
 * destroys itself when life runs out.
 */
using UnityEngine;

public class Noise : MonoBehaviour
{
    private Transform _transform;

    private SpriteRenderer sprite;
    private Color color;

    /// <summary>
    /// Set by the spawner right after Instantiate, before Start and the first Update run.
    /// </summary>
    [System.NonSerialized] public float life;
    private float timeLife;

    [SerializeField] private float spreadSpeed;
    [SerializeField] private AnimationCurve alphaCurve;

    private void Start()
    {
        _transform = transform;
        _transform.localScale = Vector3.zero;
        sprite = GetComponent<SpriteRenderer>();
        color = sprite.color;
        timeLife = 0f;
    }

    private void Update()
    {
        timeLife += Time.deltaTime;

        if (timeLife >= life)
        {
            Destroy(gameObject);
            return;
        }

        _transform.localScale += Vector3.one * spreadSpeed * Time.deltaTime;

        // Curve time runs from 0 to 1 across the life.
        color.a = alphaCurve.Evaluate(timeLife / life);
        sprite.color = color;
    }

    private void OnTriggerEnter(Collider other)
    {
        IDetectable detectable = other.transform.GetComponent<IDetectable>();

        if (detectable == null)
        {
            return;
        }

        detectable.OnDetectPlayer(_transform);
    }
}
