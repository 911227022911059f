/*
 * Keeps units in four rows and balances row sizes as units join. UpdateFPos writes each unit's row
 * and slot back into its formationPos, so it must run after adds or removes for those values to be
 * current.
 */
using System.Collections.Generic;
using UnityEngine;

public class GFormation
{
    public List<GUnit>[] map = new List<GUnit>[4] { new List<GUnit>(), new List<GUnit>(), new List<GUnit>(), new List<GUnit>() };

    /// <summary>
    /// Rows are tried in this order, and a tie in size goes to the earlier entry, so an empty
    /// formation fills row 2 first.
    /// </summary>
    public static int[] FList = new int[4] {
        2, 1, 3, 0
    };

    public void AddUnit(GUnit unit)
    {
        int idx = 0;
        int count = map[FList[0]].Count;
        for (int i = 0; i < FList.Length; i++)
        {
            // Strict less-than keeps the first smallest row. With rows 0–3 holding 1, 0, 0 and 0
            // units, row 2 (FList[0]) stays chosen over row 1.
            if (map[FList[i]].Count < count)
            {
                idx = i;
                count = map[FList[i]].Count;
            }
        }
        if (unit is GGaint)
        {
            // GGaint units go to the front of their row, so UpdateFPos gives them slot 0.
            map[FList[idx]].Insert(0, unit);
        }
        else
        {
            map[FList[idx]].Add(unit);
        }
    }

    public void RemoveUnit(GUnit unit)
    {
        for (int i = 0; i < map.Length; i++)
        {
            // Every row is searched, and List.Remove drops only the first match in each row.
            map[i].Remove(unit);
        }
    }

    public void UpdateFPos()
    {
        for (int i = 0; i < map.Length; i++)
        {
            for (int j = 0; j < map[i].Count; j++)
            {
                var unit = map[i][j];
                // x is the slot within the row and y is the row index, so a unit third in row 1
                // gets (2, 1).
                unit.formationPos.x = j;
                unit.formationPos.y = i;
            }
        }
    }

    public bool IsInFormation(GUnit unit)
    {
        for (int i = 0; i < map.Length; i++)
        {
            for (int j = 0; j < map[i].Count; j++)
            {
                if (map[i][j] == unit)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
