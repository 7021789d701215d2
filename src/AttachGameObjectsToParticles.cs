/*
 * Keeps one prefab instance on each live particle of the attached particle system. LateUpdate
 * reads the particles into a buffer that Start sized, grows a pool of instances to match, places
 * the first count instances and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AttachGameObjectsToParticles : MonoBehaviour
{
    public GameObject m_Prefab;

    private ParticleSystem m_ParticleSystem;
    private List<GameObject> m_Instances = new List<GameObject>();
    private ParticleSystem.Particle[] m_Particles;

    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
        // The buffer is sized once from main.maxParticles, so GetParticles returns at most that
        // many particles.
        m_Particles = new ParticleSystem.Particle[m_ParticleSystem.main.maxParticles];
    }

    private void LateUpdate()
    {
        int count = m_ParticleSystem.GetParticles(m_Particles);

        // The pool only grows. When count drops, the surplus instances are deactivated in the loop
        // below rather than destroyed.
        while (m_Instances.Count < count)
        {
            m_Instances.Add(Instantiate(m_Prefab, m_ParticleSystem.transform));
        }

        // World-space particle positions go to transform.position. Local ones go to localPosition,
        // which works because each instance is parented to the particle system's transform.
        bool worldSpace = (m_ParticleSystem.main.simulationSpace == ParticleSystemSimulationSpace.World);
        for (int i = 0; i < m_Instances.Count; i++)
        {
            if (i < count)
            {
                if (worldSpace)
                    m_Instances[i].transform.position = m_Particles[i].position;
                else
                    m_Instances[i].transform.localPosition = m_Particles[i].position;
                m_Instances[i].SetActive(true);
            }
            else
            {
                m_Instances[i].SetActive(false);
            }
        }
    }
}
