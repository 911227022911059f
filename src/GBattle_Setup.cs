/*
 * Exposes a scene singleton holding two inspector-tuned integers, each limited to 1–10.
 */
using BDTools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using WB01.GD;

public class GBattle_Setup : MonoBehaviour
{
    public static GBattle_Setup instance;

    [Range(1, 10)]
    public int 近战行数 = 1;
    [Range(1, 10)]
    public int 近战行数_目标巨人 = 3;

    void Start()
    {
        instance = this;
    }
}
