/*
 * Shakes a camera from a trauma value that is clamped to 0–1 and decays over time. AddTrauma and
 * SetTrauma change the value and start a single ShakeCamera coroutine if none is running. Each
 * frame the coroutine offsets and rolls m_camera's local transform from Perlin noise, after
 * swapping which camera is enabled, and it swaps them back once trauma reaches zero. The static
 * Instance gives callers one shared shaker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance;

    [SerializeField] private float m_maxAngle = 0.5f;
    [SerializeField] private float m_maxOffset = 0.5f;
    [SerializeField] private float m_speed = 0.5f;
    [SerializeField] private Camera m_camera;
    [SerializeField] private Camera m_shakeCamera;

    private float m_trauma = 0;
    private Coroutine m_camShakeCoroutine;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        // This replaces any serialized m_shakeCamera with the Camera on this object, adding one if
        // none exists.
        if (!TryGetComponent(out m_shakeCamera))
            m_shakeCamera = gameObject.AddComponent<Camera>();
    }

    public void AddTrauma(float trauma)
    {
        m_trauma += trauma;
        m_trauma = Mathf.Clamp01(m_trauma);

        // A running coroutine already reads m_trauma every frame, so only the value needs changing
        // here.
        if (m_camShakeCoroutine == null) 
        {
            m_camShakeCoroutine = StartCoroutine(ShakeCamera());
        }
    }

    public void SetTrauma(float trauma)
    {
        m_trauma = Mathf.Clamp01(trauma);

        if (m_camShakeCoroutine == null)
        {
            m_camShakeCoroutine = StartCoroutine(ShakeCamera());
        }
    }

    private IEnumerator ShakeCamera()
    {
        Vector2 offsets = Vector2.zero;
        float seed = Random.value;
        Vector3 rotationOffset = Vector3.zero;
        m_camera.enabled = false;
        m_shakeCamera.enabled = true;

        while (m_trauma > 0)
        {
            // Squaring damps small trauma: trauma 0.5 gives shake 0.25, so with m_maxAngle 0.5 the
            // roll stays within about ±0.125 degrees.
            float shake = m_trauma * m_trauma;

            // Each axis samples noise at its own seed offset, so roll, x and y vary independently.
            // The expression 1 - 2·noise maps the roughly 0–1 noise into roughly -1 to 1.
            rotationOffset.z = m_maxAngle * shake * (1 - (Mathf.PerlinNoise(seed, Time.realtimeSinceStartup * m_speed) * 2));
            offsets.x = m_maxOffset * shake * (1 - (Mathf.PerlinNoise(seed + 1, Time.realtimeSinceStartup * m_speed) * 2));
            offsets.y = m_maxOffset * shake * (1 - (Mathf.PerlinNoise(seed + 2, Time.realtimeSinceStartup * m_speed) * 2));
            m_camera.transform.localPosition = offsets;
            m_camera.transform.localRotation = Quaternion.Euler(rotationOffset);
            // Trauma falls by one per second of scaled time, so full trauma shakes for about a
            // second.
            m_trauma -= Time.deltaTime;
            yield return null;
        }
        m_trauma = 0;
        m_camera.enabled = true;
        m_shakeCamera.enabled = false;
        m_camShakeCoroutine = null;
    }
}
