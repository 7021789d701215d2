using UnityEngine;

/// <summary>
/// Gives a scene component a static Instance: the scene's T, found on first use and kept.
/// Instance is null when the scene has none.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }
            return s_instance;
        }
    }
}
