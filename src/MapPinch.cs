/*
 * Pans the main camera sideways while the map is dragged and lets it glide after release. Handlers
 * join MapTouch's static events in Start and leave them in OnDestroy. Each drag projects the
 * previous and current touch points onto the z=0 plane and moves the camera along x by their
 * difference. freePower keeps a smoothed speed that mouse-up hands to _fp, which Update applies
 * and shrinks each frame.
 */
using UnityEngine;

/// <summary>
/// 地图缩放和平移
/// </summary>
public class MapPinch : MonoBehaviour
{
    public static bool 允许拖动 = true;

    float freePower = 0;
    void Start()
    {
        MapTouch.onMouseDrag += MapTouch_onMouseDrag;
        MapTouch.onMouseUp += MapTouch_onMouseUp;
        MapTouch.onMouseDown += MapTouch_onMouseDown;
    }

    void OnDestroy()
    {
        MapTouch.onMouseDrag -= MapTouch_onMouseDrag;
        MapTouch.onMouseUp -= MapTouch_onMouseUp;
        MapTouch.onMouseDown -= MapTouch_onMouseDown;
    }

    void MapTouch_onMouseDrag(ISCO_MouseDrag arg1, TouchData arg2)
    {
        // Panning does nothing outside a battle, since the clamp reads the scene width from
        // GBattle.instance.
        if (GBattle.instance == null)
            return;
        //单指平移;
        if (!允许拖动)
            return;
        if (Camera.main == null) //切换界面的时候,镜头可能是没有的
            return;

        var r = Camera.main.ScreenPointToRay(TouchData.TransPosToRaw(arg2.lastPos));
        var worldP = GameUtil.RayPlaneIntersection(r, Vector3.zero, Vector3.forward);
        r = Camera.main.ScreenPointToRay(arg2.rawPos);
        var worldP2 = GameUtil.RayPlaneIntersection(r, Vector3.zero, Vector3.forward);
        var delta = Vector3.zero;
        // Previous minus current, so the camera moves against the finger and the map appears to
        // follow it; only x is kept.
        delta = (worldP - worldP2);
        delta.y = 0;
        delta.z = 0;
        MoveCameraTrs(delta);
        // Averages each new step with the previous value: steps 0.4 then 0.2 give (0.4+0.2)*0.5 =
        // 0.3.
        if (freePower != 0)
        {
            freePower += delta.x;
            freePower *= 0.5f;
        }
        else
        {
            freePower = delta.x;
        }
    }

    float _fp;

    void MapTouch_onMouseDown(ISCO_MouseDown arg1, TouchData arg2)
    {
        _fp = 0;
        freePower = 0;
    }

    void MapTouch_onMouseUp(ISCO_MouseUp arg1, TouchData arg2)
    {
        _fp = freePower;
        freePower = 0;
    }

    void MoveCameraTrs(Vector3 delta)
    {
        if (GBattle.instance == null)
            return;
        var camTrs = Camera.main.transform;
        var oj = camTrs.position;
        var nj = camTrs.position + delta;
        // Camera x stays within sceneWidth-3 of zero on either side; e.g. sceneWidth 10 allows -7
        // to 7.
        nj.x = Mathf.Clamp(nj.x, -GBattle.instance.gd.sceneWidth+3, GBattle.instance.gd.sceneWidth-3);
        camTrs.position = nj;
    }

    //惯性
    void Update()
    {
        if (_fp != 0)
        {
            if (Camera.main == null) //切换界面的时候,镜头可能是没有的
                return;
            var camTrs = Camera.main.transform;
            MoveCameraTrs(new Vector3(_fp, 0, 0));
            // The glide shrinks by a tenth each frame, so its length depends on frame rate: 0.5
            // falls to about 0.17 after ten frames.
            _fp *= 0.9f;
        }
    }
}
