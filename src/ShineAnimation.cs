/*
 * Repeatedly sweeps a shine across the sprite. It waits a random 2 to 5 seconds, drives
 * _ShineLocation from 0 to about 1 over half a second, then starts a fresh cycle. The material
 * instance is created in Awake and destroyed with this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShineAnimation : MonoBehaviour
{
    private Material m_materialInstance;

    private void Awake()
    {
        m_materialInstance = GetComponent<SpriteRenderer>().material;
        StartCoroutine(Shine());
    }

    private void OnDestroy()
    {
        // Renderer.material made this instance, and Unity does not free it with the renderer, so
        // it is destroyed here.
        Destroy(m_materialInstance);
    }

    private IEnumerator Shine()
    {
        yield return new WaitForSeconds(Random.Range(2.0f, 5.0f));
        float t = 0.0f;
        while(t < 1.0f)
        {
            // A rate of 2 per second gives about 0.5 s per sweep. The final value can pass 1 by
            // one frame's step.
            t += Time.deltaTime * 2.0f;
            m_materialInstance.SetFloat("_ShineLocation", t);
            yield return null;
        }

        StartCoroutine(Shine());
    }
}
