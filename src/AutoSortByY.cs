/*
 * Every frame, sets each direct child's local z to its local y and scales the child uniformly by
 * that height, so depth order and size both follow y.
 */
using UnityEngine;

public class AutoSortByY : MonoBehaviour
{
    void Update()
    {
        SortByY();
    }

    public void SortByY()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var tr = transform.GetChild(i);
            var pos = tr.localPosition;
            if (pos.z != pos.y)
            {
                pos.z = pos.y;
                tr.localPosition = pos;
            }
            // Scale falls linearly with y: y=0 gives 1.0, y=3 gives 0.6, y=6 gives 0.2, and y
            // below 0 gives more than 1.
            var scale = (3 - pos.y) * 0.4f / 3 + 0.6f;
            tr.localScale = Vector3.one * scale;
        }
    }
}
