/*
 * Every time the parent Character takes damage, this fades a tint on its sprite's material
 * instance from m_maxBlend to zero over m_flashTime. A hit during a running flash starts a second
 * coroutine, and both write the same properties until each finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HitFlash : MonoBehaviour
{
    [SerializeField]
    private float m_flashTime = 0.05f;
    [SerializeField]
    private float m_maxBlend = 0.3f;
    [SerializeField]
    private Color m_flashColor = new Color (178.0f / 255.0f, 0.0f, 0.0f, 1.0f);

    private Material m_materialInstance;

    private void Awake()
    {
        GetComponentInParent<Character>().DamageTaken.AddListener(OnHit);
        // The material instance is cached once, so every flash targets the same instance.
        m_materialInstance = GetComponentInParent<Character>().GetSpriteRenderer().material;
    }

    private void OnHit()
    {
        StartCoroutine(DamageSpriteColorAnimation());
    }
    private IEnumerator DamageSpriteColorAnimation()
    {
        float flashTimeLeft = m_flashTime;
        m_materialInstance.SetColor("_HitEffectColor", m_flashColor);
        while (flashTimeLeft > 0.0f)
        {
            // With the defaults, the blend starts at 0.3 and reaches zero after 0.05 s, about
            // three frames at 60 fps.
            m_materialInstance.SetFloat("_HitEffectBlend", (flashTimeLeft / m_flashTime) * m_maxBlend);
            flashTimeLeft -= Time.deltaTime;
            yield return null;
        }
        // The last loop write is above zero, so the blend is cleared explicitly.
        m_materialInstance.SetFloat("_HitEffectBlend", 0.0f);
    }

    private void Update()
    {
    }

}
