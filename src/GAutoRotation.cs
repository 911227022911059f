/*
 * Each frame rotates the object about rotAxis by arcPreSecound degrees per second.
 */
using UnityEngine;

public class GAutoRotation : MonoBehaviour
{
    public Vector3 rotAxis = Vector3.up;
    public float arcPreSecound = 1;

    void Update()
    {
        transform.Rotate(rotAxis * Time.deltaTime * arcPreSecound);
    }
}
