/*
 * Gizmo preview of a projectile path. Test_CalcArc asks Parabola for an arc value that carries a
 * shot at the set power from this object to P. OnDrawGizmosSelected draws 1000 steps of 0.01 time
 * along the resulting path and places PP at the point CalcDownPoint gives for time -1.
 */
using UnityEngine;

public class TestParadora : MonoBehaviour
{
    public Transform PP;
    public Transform P;
    public float arc;
    bool calc = true;
    public float power = 20;

    public void Test_CalcArc()
    {
        calc = true;
        arc = Parabola.CalcArcByTargetPos(0, 90, power, transform.position,P.position, 10);
    }

    private void OnDrawGizmosSelected()
    {
        var prePos = transform.position;
        Parabola.Setup(9.8f, transform.localPosition.y);
        for (int i = 0; i < 1000; i++)
        {
            var dt = i * 0.01f;
            var t = Parabola.CalcDownPoint(power, arc, transform.position, dt);
            Gizmos.DrawLine(prePos, t);
            prePos = t;
        }
        var pos = Parabola.CalcDownPoint(power, arc, transform.position, -1);
        PP.transform.position = pos;
    }
}
