/*
 * Editor-style helpers for UI text. One replaces every loaded Text that is not already a TextEx
 * with a TextEx carrying the same text, size, style, geometry alignment, alignment and colour. One
 * loads a TextAsset from Resources and logs it. One gathers the text of TextEx components flagged
 * recordLng into a JSON object, writes it to a fixed path, then parses and reserializes it and
 * logs the result.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FixAllText : MonoBehaviour
{
    public void Test_FixAllText()
    {
        // FindObjectsOfTypeAll also returns inactive and asset objects, not only active scene
        // objects, so those are converted as well.
        var texts = Resources.FindObjectsOfTypeAll(typeof(Text)) as Text[];
        for (int i = 0; i < texts.Length; i++)
        {
            var go = texts[i].gameObject;
            var t = texts[i];
            if (t is TextEx)
            {
                continue;
            }

            // The settings are copied out first because t no longer exists after DestroyImmediate,
            // and a GameObject cannot hold a second Graphic until the old Text is removed.
            var text = t.text;
            var fontSize = t.fontSize;
            var fontStyle = t.fontStyle;
            var alignByGeometry = t.alignByGeometry;
            var alignment = t.alignment;
            var color = t.color;

            DestroyImmediate(t);

            var te = go.GetComponent<TextEx>();
            if (te == null)
            {
                te = go.AddComponent<TextEx>();
            }
            te.text = text;
            te.fontSize = fontSize;
            te.fontStyle = fontStyle;
            te.alignByGeometry = alignByGeometry;
            te.alignment = alignment;
            te.color = color;
        }
    }

    public void Test_LoadRes()
    {
        var res = Resources.Load<TextAsset>("Lang/en");
        Debug.Log(res);
    }

    public void Test_CreateDict()
    {
        var dict = new Dictionary<string, string>();
        
        var objs = Resources.FindObjectsOfTypeAll(typeof(TextEx)) as TextEx[];
        for (int i = 0; i < objs.Length; i++)
        {
            if (!objs[i].recordLng) continue;
            // Key and value are the same text, so duplicate strings collapse into one entry and
            // each recorded string appears once, mapped to itself.
            dict[objs[i].text] = objs[i].text;
        }

        var stringAll = "{\n";
        bool needComma = false;
        foreach (var entry in dict)
        {
            if (needComma)
            {
                stringAll += ",\n";
            }
            // JsonConvert.ToString quotes and escapes each string, so the hand-built text parses
            // as JSON; needComma places commas only between entries.
            stringAll += "    " + Newtonsoft.Json.JsonConvert.ToString(entry.Key) + " : " + Newtonsoft.Json.JsonConvert.ToString(entry.Value);
            needComma = true;
        }
        stringAll += "\n}\n";

        File.WriteAllText("X:\\WB01\\WB01\\Assets\\Resources\\Lang\\cn.txt", stringAll);
        Debug.Log(stringAll);
        
        // Parsing the written text back and reserializing it shows in the log whether the file
        // round-trips.
        var dict2 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(stringAll);
        foreach (var entry in dict2)
        {
            Debug.Log(entry.Key + "," + entry.Value);
        }
        var json2 = Newtonsoft.Json.JsonConvert.SerializeObject(dict2);
        Debug.Log(json2);
    }
}
