/*
 * Sets this object's local x to the main camera's local x times scaleX in both Update and
 * LateUpdate, so camera moves made later in the frame are followed: camera x 10 with scaleX 0.5
 * gives 5.
 */
using UnityEngine;

public class UpdateXWithCamera : MonoBehaviour
{
    public float scaleX = 1.0f;

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Camera.main.transform.localPosition.x * scaleX;
        transform.localPosition = pos;
    }
    void LateUpdate()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Camera.main.transform.localPosition.x * scaleX;
        transform.localPosition = pos;
    }
}
