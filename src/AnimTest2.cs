/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

using DragonBones;

using UnityEngine.UI;

public class AnimTest2 : MonoBehaviour {
    void Start () {
		
	}
	
	void Update () {
		
	}
}
