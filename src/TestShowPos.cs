using UnityEngine;

/// <summary>
/// Copies localPosition into pos every frame so it can be watched in the inspector.
/// </summary>
public class TestShowPos : MonoBehaviour
{
    public Vector3 pos;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        pos = transform.localPosition;
    }
}
