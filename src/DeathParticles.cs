/*
 * On the parent Character's death, this spawns two prefabs. Blood particles appear at this
 * object's position, with start colours drawn from the enemy's blood gradient. An explosion
 * appears at the sprite's bounds centre, and its emission shape is the sprite being shown at that
 * moment.
 */
using UnityEngine;

public class DeathParticles : MonoBehaviour
{
    [SerializeField]
    private GameObject m_bloodDieParticle;
    [SerializeField]
    private GameObject m_explosionDieParticle;

    private SpriteRenderer m_spriteRenderer;
    private ParticleSystem.MinMaxGradient m_bloodGradient;

    private void Awake()
    {
        m_spriteRenderer = GetComponentInParent<Character>().GetSpriteRenderer();
        GetComponentInParent<Character>().HasDied.AddListener(DeathEffects);

        // The whole gradient is wrapped, so particle start colours can vary across it, unlike the
        // decal's single midpoint colour.
        m_bloodGradient = new ParticleSystem.MinMaxGradient(GetComponentInParent<Enemy>().GetBloodColour());
    }

    private void DeathEffects()
    {
        var particle = Instantiate(m_bloodDieParticle, transform.position, Quaternion.identity);
        var explosion = Instantiate(m_explosionDieParticle, m_spriteRenderer.bounds.center, Quaternion.identity);
        // Particle module structs write straight through to their system, so setting fields on
        // these locals changes the spawned particles.
        var main = particle.GetComponent<ParticleSystem>().main;
        main.startColor = m_bloodGradient;
        var shape = explosion.GetComponent<ParticleSystem>().shape;
        // The sprite is read at death time, so the explosion takes the shape of whichever
        // animation frame was showing.
        shape.sprite = m_spriteRenderer.sprite;
    }
}
