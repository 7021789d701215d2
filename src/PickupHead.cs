/*
 * On a physics collision with the Player-tagged object, raises head and then destroys its own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

public class PickupHead : MonoBehaviour
{
    public UnityEvent head;
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.CompareTag("Player"))
        {
            head.Invoke();
            Destroy(gameObject);
        }
    }
}
