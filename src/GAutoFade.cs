/*
 * On start, makes every Image in this hierarchy whose name equals objectName fade its alpha to
 * endValue over one second and back, looping without end.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GAutoFade : MonoBehaviour
{
    public string objectName;
    public float endValue;

    // Use this for initialization
    void Start()
    {
        var images= GetComponentsInChildren<Image>();
        foreach(var img in images)
        {
            if (img.name == objectName)
	       	 	img.DOFade(endValue, 1).SetLoops(-1,LoopType.Yoyo);
        }
    }
}
