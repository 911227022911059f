/*
 * Keeps sprite lists and effect prefabs set on a scene object, reached through the static instance
 * set in Start. CreateEff clones effList[effId] under a parent, activates the clone and places it
 * at a local position.
 */
using UnityEngine;

public class GSpritesData : MonoBehaviour
{
    public Sprite[] matchRoles;//对战的角色对象
    public Sprite[] matchOurHeads;//己方角色头像
    public Sprite[] cjIcons;
    public Sprite[] itemIcons;

    public GameObject[] effList;

    public static GSpritesData instance;

    void Start()
    {
        instance = this;
    }

    static public GameObject CreateEff(int effId, Transform parent, Vector3 localPos)
    {
        var go = Instantiate(instance.effList[effId], parent);
        go.SetActive(true);
        go.transform.localPosition = localPos;
        return go;
    }
}
