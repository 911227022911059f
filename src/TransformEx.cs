/*
 * Depth-first search through a transform's descendants by name, optionally ignoring inactive
 * objects.
 */
using UnityEngine;

public static class TransformEx 
{
    //递归查找Transform
    public static Transform FindEx(this Transform t, string name, bool passActiveFalse = false)
    {
        // A direct child hit returns at once; with passActiveFalse, an inactive direct hit yields
        // null without searching deeper.
        var r = t.Find(name);
        if(r != null)
        {
            if(passActiveFalse && !r.gameObject.activeSelf)
            {
                return null;
            }
            return r;
        }

        foreach(Transform child in t)
        {
            // An inactive child is skipped together with its whole subtree.
            if (passActiveFalse && !child.gameObject.activeSelf)
                continue;
            r = FindEx(child, name, passActiveFalse);
            if(r != null)
            {
                return r;
            }
        }
        return null;
    }
}
