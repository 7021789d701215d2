/*
 * Lets a user move the particle renderer's pivot at runtime with three on-screen sliders. Start
 * turns on rotation over lifetime with a z multiplier of 180. OnGUI writes the slider values into
 * pivot, and Update copies pivot to the renderer every frame.
 */
using UnityEngine;

public class ParticlePivot : MonoBehaviour
{
    ParticleSystem ps;
    ParticleSystemRenderer psr;
    public Vector3 pivot = new Vector3();
    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        psr = GetComponent<ParticleSystemRenderer>();

        var rot = ps.rotationOverLifetime;
        rot.enabled = true;
        rot.zMultiplier = 180;
    }
    void Update()
    {
        psr.pivot = pivot;
    }

    void OnGUI()
    {
        GUI.Label(new Rect(25, 40, 100, 30), "X");
        GUI.Label(new Rect(25, 80, 100, 30), "Y");
        GUI.Label(new Rect(25, 120, 100, 30), "Z");
        // Each slider limits its axis to the range -2 to 2.
        pivot.x = GUI.HorizontalSlider(new Rect(65, 25, 100, 30), pivot.x, -2.0f, 2.0f);
        pivot.y = GUI.HorizontalSlider(new Rect(65, 65, 100, 30), pivot.y, -2.0f, 2.0f);
        pivot.z = GUI.HorizontalSlider(new Rect(65, 105, 100, 30), pivot.z, -2.0f, 2.0f);
    }
}
