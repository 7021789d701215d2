/*
 * Declares static calls for adding lines, boxes, spheres and capsules with a colour, solid flag
 * and timeout, plus empty Unity callbacks; every method body shown is empty, so calls return
 * without drawing anything.
 */
using UnityEngine;

public class GizmoM : MonoBehaviour
{
    public static void AddLine(Vector3 a_StartPosition, Vector3 a_EndPosition, Color a_Color, float a_TimeOut = 0.0f)
    {
    }

    public static void AddBox(Vector3 a_Position, Quaternion a_Rotation, Vector3 a_Size, Color a_Color, bool a_IsSolid = false, float a_TimeOut = 0.0f)
    {
    }

    public static void AddSphere(Vector3 a_Position, float a_Radius, Color a_Color, bool a_IsSolid = false, float a_TimeOut = 0.0f)
    {
    }

    public static void AddCapsule(Vector3 a_Position, Quaternion a_Rotation, float a_Radius, float a_Length, Color a_Color, bool a_IsSolid = false, float a_TimeOut = 0.0f)
    {
    }

    void Update()
    {
    }

    private void FixedUpdate()
    {
    }

    private void OnDrawGizmos()
    {
    }
}
