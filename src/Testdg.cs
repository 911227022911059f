/*
 * Runs MainData.LoadAllSeeds on its own, so seed loading can be tested alone.
 */
using UnityEngine;
using Newtonsoft.Json;
using WB01.GD;
using WB01.SD;
using System.Collections.Concurrent;

public class Testdg : MonoBehaviour
{
    public void Test_test()
    {
        MainData.LoadAllSeeds();
    }
}
