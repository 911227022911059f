/*
 * Destroys its own game object once delayTime seconds of frame time have passed.
 */
using UnityEngine;

public class GAutoDestroy : MonoBehaviour
{
    float _dt = 0;
    public float delayTime = 1;
    void Update() {
        _dt += Time.deltaTime;
        if (_dt >= delayTime) {
            GameObject.Destroy(gameObject);
        }
    }
}
