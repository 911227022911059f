/*
 * Turns touches on a UI rectangle into a virtual stick. The first touch that begins inside the
 * rectangle is captured by finger id. Each later frame it sends its local position to moveFunc and
 * true to touchMe, and moves touchCenter, held within 72 units of the pivot. When that finger ends
 * or is cancelled, it sends zero with true to moveFunc and false to touchMe, recentres touchCenter
 * and releases the capture.
 */
using System;
using UnityEngine;

public class ImageTouchReciver : MonoBehaviour
{
    public GameObject touchCenter;
    public Action<Vector3,bool> moveFunc;
    public Action<bool> touchMe;

    private bool _touchDown;
    private int _touchId = -1;

    private void Update()
    {
        //触屏操纵
        var rectTransform = (transform as RectTransform);
        for (var i = 0; i < Input.touches.Length; i++)
        {
            var touch = Input.touches[i];
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, touch.position, Camera.main, out pos);
            var c = rectTransform.sizeDelta * 0.5f;
            // pos is measured from the pivot and compared with half the size, so this test matches
            // the rectangle only when the pivot is at its centre.
            var inside = pos.x > -c.x && pos.x < c.x && pos.y > -c.y && pos.y < c.y;
            // Only one finger is tracked and new touches are ignored while it is held; the Began
            // frame itself sends no movement.
            if (touch.phase == TouchPhase.Began && !_touchDown && inside)
            {
                _touchDown = true;
                _touchId = touch.fingerId;
                Debug.Log("TouchDown " + _touchId);
            }
            else if (touch.fingerId == _touchId)
            {
                // moveFunc gets the unclamped position, while touchCenter gets the clamped one:
                // (90,120) has length 150 and becomes (43.2,57.6).
                if (moveFunc != null)
                    moveFunc(pos, false);
                if (touchMe != null)
                    touchMe(true);
                if (pos.magnitude > 72)
                {
                    pos = pos.normalized * 72;
                }
                if (touchCenter != null)
                {
                    touchCenter.transform.localPosition = pos;
                }
            }

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                if (touch.fingerId == _touchId)
                {
                    Debug.Log("TouchUp " + _touchId);
                    if (moveFunc != null)
                        moveFunc(Vector3.zero, true);
                    if (touchMe != null)
                        touchMe(false);
                    if (touchCenter != null)
                    {
                        touchCenter.transform.localPosition = Vector3.zero;
                    }
                    _touchDown = false;
                    _touchId = -1;
                }
            }
        }
    }
}
