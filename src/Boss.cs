/*
 * Drives a boss's hit and death feedback from its HealthComponent events: Awake subscribes
 * TakeDamage and Die and caches the player and the sprite colour. Each hit spawns particles,
 * shakes the camera, flashes the sprite and briefly sets the time scale to zero. Death spawns
 * larger effects, slows time, plays the dying animation and reveals the soul object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Boss : HealthComponent
{
    public GameObject m_bloodHitParticle;
    public GameObject m_explosionHitParticle;
    public GameObject m_bloodDieParticle;
    public GameObject m_explosionDieParticle;
    public GameObject m_soul;
    protected GameObject m_player;
    public SpriteRenderer m_spriteRenderer;
    private Color m_originalSpriteColour;

    protected override void Awake()
    {
        base.Awake();

        HasDied.AddListener(Die);
        DamageTaken.AddListener(TakeDamage);

        // The hit's blood particle turns toward this object, so a Player-tagged object must exist
        // when Awake runs.
        m_player = GameObject.FindGameObjectWithTag("Player");
        m_originalSpriteColour = m_spriteRenderer.color;
    }

    private void Die()
    {
        Instantiate(m_bloodDieParticle, transform.position, Quaternion.identity);

        GameObject explosion = Instantiate(m_explosionDieParticle, m_spriteRenderer.bounds.center, Quaternion.identity);

        CameraShake.Instance.AddTrauma(0.25f);
        TimeManager.Instance.SetTimeScale(0.1f, 3f);

        // Hands the boss's current sprite to the explosion's shape module.
        var shape = explosion.GetComponent<ParticleSystem>().shape;
        shape.sprite = m_spriteRenderer.sprite;

        // Boss.Die should not be called when this animative is playing so only need to use this animation
        GetComponent<Animator>().Play("MutantDying");

        m_soul.SetActive(true);
    }

    private void TakeDamage()
    {
        GameObject go = Instantiate(m_bloodHitParticle, transform.position, Quaternion.identity);
        Instantiate(m_explosionHitParticle, m_spriteRenderer.bounds.center, Quaternion.identity);
        go.transform.LookAt(m_player.transform);

        CameraShake.Instance.SetTrauma(0.25f);

        // Time.deltaTime is scaled, so the flash's countdown stalls while the time scale sits at
        // zero.
        StartCoroutine(DamageSpriteColorAnimation());

        TimeManager.Instance.SetTimeScale(0f, 0.02f);
    }

    private IEnumerator DamageSpriteColorAnimation()
    {
        float flashTime = 0.05f;
        Color originalColour = m_originalSpriteColour;
        // The sprite starts fully red and lerps back to the colour captured at Awake over 0.05 s.
        m_spriteRenderer.color = Color.red;
        // The lerp factor runs from 1 down to 0: at flashTime 0.025 the colour is an even mix of
        // red and the original.
        while (flashTime > 0)
        {
            m_spriteRenderer.color = Color.Lerp(originalColour, Color.red, flashTime / 0.05f);
            flashTime -= Time.deltaTime;
            yield return null;
        }
        m_spriteRenderer.color = originalColour;
    }

    public void Shake(float amount)
    {
        CameraShake.Instance.AddTrauma(amount);
    }
}
