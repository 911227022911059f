/*
 * Gizmo that fits a parabola y = ka·x² + kb·x + kc through three points chosen from the horizontal
 * gap between StartPos and EndPos. It moves A, B and C to those points and draws the curve from A
 * to C in steps of 0.1 along x.
 */
using UnityEngine;

public class test : MonoBehaviour
{
    public Transform StartPos;
    public Transform EndPos;
    public Transform A;
    public Transform B;
    public Transform C;
    public float maxH = 0.1f;

    private void OnDrawGizmos()
    {
        var a = StartPos.localPosition;
        var b = EndPos.localPosition;
        var dist = Mathf.Abs(b.x - a.x);
        var pA = a;
        var pB = B.position;
        var pK = C.position;
        // When the ends are over 5 units apart, the middle point sits halfway toward the end and
        // is raised by dist·maxH, and the curve ends at EndPos. For example, dist 10 with maxH 0.1
        // lifts the midpoint by 1.
        if (dist > 5)
        {
            pB = b - (b - pA).normalized * dist * 0.5f;
            pB.y += dist * maxH;
            pK = b;
        }
        else if (dist < 1.5f)
        {
            // Under 1.5 units the curve passes a point 1 unit toward the target at the start height
            // (so it peaks half a unit in) and lands 6 units away at y = 0.
            pB = a + (b.x < a.x ? Vector3.left : Vector3.right);
            pK = a + (b.x < a.x ? Vector3.left * 6 : Vector3.right * 6);
            pK.y = 0;
        }
        else
        {
            // Between 1.5 and 5 units, the curve passes through EndPos and lands 10 units from the
            // start at y = 0.
            pB = b;
            pK = a + (b.x < a.x ? Vector3.left * 10 : Vector3.right * 10);
            pK.y = 0;
        }

        A.position = pA;
        B.position = pB;
        C.position = pK;

        //求系数
        var ka = -((pA.x - pB.x) * (pK.y - pA.y) - (pK.x - pA.x) * (pA.y - pB.y)) / ((pA.x - pB.x) * (pB.x - pK.x) * (pK.x - pA.x));
        var kb = (pA.y - pB.y - ka * (pA.x * pA.x - pB.x * pB.x)) / (pA.x - pB.x);
        var kc = pA.y - ka * pA.x * pA.x - kb * pA.x;

        var pP = pA;
        // The loop direction follows the side C lies on, so x always walks from A toward C.
        if (pA.x < pK.x)
        {
            for (float x = pA.x; x <= pK.x;)
            {
                var y = ka * x * x + kb * x + kc;
                var r = new Vector3(x, y, pP.z);
                Gizmos.DrawLine(pP, r);
                pP = r;
                x += 0.1f;
            }
        }
        else
        {
            for (float x = pA.x; x >= pK.x;)
            {
                var y = ka * x * x + kb * x + kc;
                var r = new Vector3(x, y, pP.z);
                Gizmos.DrawLine(pP, r);
                pP = r;
                x -= 0.1f;
            }
        }
    }
}
