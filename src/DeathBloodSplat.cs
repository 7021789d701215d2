/*
 * When the parent Character dies, this spawns a blood decal at the sprite's bounds centre. The
 * decal is tinted with the midpoint of the Enemy's blood gradient and given a random scale and
 * rotation.
 */
using UnityEngine;

public class DeathBloodSplat : MonoBehaviour
{
    [SerializeField]
    private GameObject m_bloodDieDecal;
    private Color m_decalColour;
    private SpriteRenderer m_spriteRenderer;


    private void Awake()
    {
        GetComponentInParent<Character>().HasDied.AddListener(CreateSplatDecal);
        m_spriteRenderer = GetComponentInParent<Character>().GetSpriteRenderer();

        // The gradient is sampled once, at its midpoint, so every decal from this enemy gets the
        // same single colour.
        m_decalColour = GetComponentInParent<Enemy>().GetBloodColour().Evaluate(0.5f);

    }

    private void CreateSplatDecal()
    {
        GameObject decal = Instantiate(m_bloodDieDecal, m_spriteRenderer.bounds.center,Quaternion.identity);

        decal.GetComponent<SpriteRenderer>().color = m_decalColour;
        // The scale is 1 to 1.5. The integer Random.Range(0, 360) excludes 360, so the rotation is
        // a whole degree from 0 to 359.
        decal.transform.localScale = Vector3.one * Random.Range(1.0f, 1.5f);
        decal.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Random.Range(0, 360));
    }
}
