/*
 * Plays a fading flash on the parent Enemy's sprite whenever its animator raises an "AttackFlash"
 * animation event. Awake caches the sprite renderer and subscribes to the animation event. Each
 * matching event starts a coroutine that sets the flash colour once. For each of m_numFlashes, it
 * ramps the blend from m_maxBlend down toward zero over m_flashTime, then waits m_flashTimeGap. At
 * the end it resets the blend to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackFlash : MonoBehaviour
{
    private SpriteRenderer m_spriteRenderer;

    [SerializeField]
    private int m_numFlashes = 2;
    [SerializeField]
    private float m_flashTime = 1.0f;
    [SerializeField]
    private float m_flashTimeGap = 0.02f;
    [SerializeField]
    private float m_maxBlend = 0.3f;
    [SerializeField]
    private Color m_flashColor = new Color(255.0f, 255.0f, 255.0f, 255.0f);

    private void Awake()
    {
        m_spriteRenderer = GetComponentInParent<Enemy>().GetSpriteRenderer();
        GetComponentInParent<Enemy>().GetAnimator().AnimationEvent.AddListener(HandleAnimationEvent);
    }
    void HandleAnimationEvent(string _message)
    {
        
        // Any other event message is ignored. A second matching event during a running flash
        // starts another coroutine, and both write the same material properties until each one
        // ends.
        if (_message != "AttackFlash") { return; }
        StartCoroutine(AttackFlashAnimation());
    }

    private IEnumerator AttackFlashAnimation()
    {
        // Renderer.material returns this renderer's own material instance, so other sprites that
        // share the source material do not flash.
        Material material = m_spriteRenderer.material;

        material.SetColor("_HitEffectColor", m_flashColor);

        for (int i = 0; i < m_numFlashes; i++)
        {
            float flashTimeLeft = m_flashTime;
            while(flashTimeLeft > 0.0f)
            {
                // The blend falls linearly with the time left. With m_flashTime 1 and m_maxBlend
                // 0.3, it starts at 0.3 and is 0.15 when 0.5 s remains.
                material.SetFloat("_HitEffectBlend", (flashTimeLeft / m_flashTime) * m_maxBlend);
                flashTimeLeft -= Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(m_flashTimeGap);
        }

        // The loop's last write is still above zero, so this explicit reset clears the tint.
        material.SetFloat("_HitEffectBlend", 0.0f);
    }
}
