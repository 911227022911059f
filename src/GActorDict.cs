/*
 * Scene component that maps job ids to unit prefabs through two parallel lists, reachable
 * everywhere through the static instance set in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using static GAchievement;

public class GActorDict : MonoBehaviour
{
    public static GActorDict instance;

    public List<int> Ids;
    public List<GameObject> Units;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    public static GameObject GetPrefabByJob(职业 job)
    {
        // Ids[i] pairs with Units[i]; the first match wins, and a miss logs an error and returns
        // null.
        for(int i = 0; i < instance.Ids.Count; i++)
        {
            if(instance.Ids[i] == (int)job)
            {
                return instance.Units[i];
            }
        }
        Debug.LogError("找不到职业为: " + job + " 的预制体");
        return null;
    }
}
