/*
 * Two tools over every loaded Button. One rebuilds the buttons list with each button's GameObject,
 * and the other adds a UIButtonOnClickSound to each button that lacks one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixButton_AddButton : MonoBehaviour
{
    public List<GameObject> buttons;

    public void Test_Refresh()
    {
        var objs = Resources.FindObjectsOfTypeAll(typeof(Button)) as Button[];
        buttons = new List<GameObject>();
        for (int i = 0; i < objs.Length; i++)
        {
            // Contains keeps each GameObject in the list once, even if it is reached twice.
            if (!buttons.Contains(objs[i].gameObject))
            {
                buttons.Add(objs[i].gameObject);
            }
        }
    }

    public void Test_FixAll()
    {
        var objs = Resources.FindObjectsOfTypeAll(typeof(Button)) as Button[];
        foreach (var item in objs)
        {
            var exist =  item.transform.GetComponent<UIButtonOnClickSound>();
            if (exist == null)
            {
                item.gameObject.AddComponent<UIButtonOnClickSound>();
            }
        }
    }
}
