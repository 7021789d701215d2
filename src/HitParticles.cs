/*
 * For each attack the parent Character receives, this spawns blood particles at this object's
 * position and an explosion at the sprite centre. The blood is turned toward a point 2 units above
 * the attacker when there is one. It is coloured with the enemy's blood gradient, as is its first
 * child system if that exists.
 */
using UnityEngine;

public class HitParticles : MonoBehaviour
{
    [SerializeField]
    private GameObject m_bloodHitParticle;
    [SerializeField]
    private GameObject m_explosionHitParticle;

    private ParticleSystem.MinMaxGradient m_bloodGradient;
    private SpriteRenderer m_spriteRenderer;

    private void Awake()
    {
        m_spriteRenderer = GetComponentInParent<Character>().GetSpriteRenderer();
        GetComponentInParent<Character>().OnAttackReceived.AddListener(HitParticleEffects);

        m_bloodGradient = new ParticleSystem.MinMaxGradient(GetComponentInParent<Enemy>().GetBloodColour());
    }

    private void HitParticleEffects(AttackEffects _effect)
    {
        var particle = Instantiate(m_bloodHitParticle, transform.position, Quaternion.identity);
        Instantiate(m_explosionHitParticle, m_spriteRenderer.bounds.center, Quaternion.identity);

        // Unity's bool conversion is false for a missing or destroyed attacker, and then the
        // particle keeps the identity rotation.
        if(_effect.m_attacker)
        {
            // LookAt turns the particle's forward (+z) axis toward the target point.
            particle.transform.LookAt(_effect.m_attacker.transform.position + Vector3.up * 2.0f);
        }
        
        var main = particle.GetComponent<ParticleSystem>().main;
        // Only the first child is recoloured. Any other children keep their prefab colours.
        if (particle.transform.childCount > 0 &&
            particle.transform.GetChild(0).GetComponent<ParticleSystem>())
        {
            var childMain = particle.transform.GetChild(0).GetComponent<ParticleSystem>().main;
            childMain.startColor = m_bloodGradient;
        }
        main.startColor = m_bloodGradient;

    }
}
