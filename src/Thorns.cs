/*
 * Animates a thorn. Start grows it to full scale, and when the X scale tween completes, Retract
 * shrinks X and sinks it to m_retractPosY, then destroys its parent object. Touching the player
 * deals damage.
 */
using UnityEngine;

public class Thorns : MonoBehaviour
{
    [SerializeField] private LeanTweenType m_extendTweenType;
    [SerializeField] private float m_extendTime;
    [SerializeField] private LeanTweenType m_reatractTweenType;
    [SerializeField] private float m_retractTime;
    [SerializeField] private float m_retractPosY;

    private void Start()
    {
        Extend();
    }

    void Extend()
    {
        LeanTween.scaleX(gameObject, 1.0f, m_extendTime).setEase(m_extendTweenType).setOnComplete(Retract);
        LeanTween.scaleY(gameObject, 1.0f, m_extendTime).setEase(m_extendTweenType);
    }

    void Retract()
    {
        LeanTween.scaleX(gameObject, 0.0f, m_retractTime).setEase(m_reatractTweenType);
        // The move takes twice the retract time, so destruction waits until well after X reaches
        // zero; the object must have a parent.
        LeanTween.moveY(gameObject, m_retractPosY, m_retractTime * 2).setEase(m_reatractTweenType).setOnComplete(() => Destroy(gameObject.transform.parent.gameObject));
    }

    void Restart()
    {
        transform.localScale = new Vector3(0.15f, 0.15f, 1.0f);
        transform.position = new Vector3(15.64f, 1.35f, 0.0f);
        Extend();
    }
    
    private void OnTriggerEnter(Collider a_Collider)
    {
        if (a_Collider.TryGetComponent<Player>(out Player player))
        {
            player.TakeDamage(3000);
        }
    }
}
