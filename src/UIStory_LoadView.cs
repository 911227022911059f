/*
 * Fills three save-slot labels from storySaves with the difficulty name, the current stage or a
 * cleared marker, and the total play time; empty slots get blank labels.
 */
using System;
using WB01.GD;
using UnityEngine;
using UnityEngine.UI;

public class UIStory_LoadView : MonoBehaviour
{
    public Text[] titles;
    public Text[] times;

    public void UpdateView()
    {
        // The count is fixed at 3, so storySaves, titles and times each need at least 3 entries.
        for (int i = 0; i < 3; i++) {
            if (MainData.role.storySaves[i] != null) {
                var story = MainData.role.storySaves[i];
                string diffText = String.Empty;
                // Difficulties 1 to 3 map to localized names; any other value leaves the name
                // empty.
                switch (story.diff) {
                    case 1:
                        diffText = Lng.GetText("简单");
                        break;
                    case 2:
                        diffText = Lng.GetText("困难");
                        break;
                    case 3:
                        diffText = Lng.GetText("疯狂");
                        break;
                }

                // curSceneId becomes 21 after stage 20 is cleared, so values above 20 show as
                // cleared.
                if (story.curSceneId <= 20) {
                    titles[i].text = Lng.GetText("关卡") + story.curSceneId + "(" + diffText + ")";
                } else {
                    titles[i].text = Lng.GetText("通关") + "(" + diffText + ")";
                }


                times[i].text = "(" + GameUtil.FormatTimeHHMMSS(story.useSeconds) + ")";

            } else {
                titles[i].text = String.Empty;
                times[i].text = String.Empty;
            }
        }
    }


}
