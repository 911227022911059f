/*
 * Gizmo that draws lines from the origin toward tpos and along +x and stores the angle between
 * them in arc, in degrees; for example, tpos (1,1) gives 45.
 */
using UnityEngine;

public class test121 : MonoBehaviour
{
    public Vector2 tpos = Vector2.one;
    public float arc;

    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(Vector3.zero, tpos * 10);
        Gizmos.DrawLine(Vector3.zero, Vector3.right * 10);
        arc = Mathf.Atan2(tpos.y, tpos.x) * Mathf.Rad2Deg;
    }
}
