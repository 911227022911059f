// Prefab builders: achievements (list and pop-up), the dialog, and the loading scene's screen.
using UnityEngine;
using UnityEngine.UI;

public static partial class Views
{
    public static UIAchievement Achievement()
    {
        var ui = Screen<UIAchievement>();
        var content = PrefabUtil.UI("Content", ui.transform).transform;
        // The one Cell under Content is built and kept as ui.cellSeed.
        var c = ui.cellSeed = Sub<UIAchievement_Cell>("Cell", content);
        c.cjIcon = Img("Icon", c.transform);
        c.title = Txt("Title", c.transform);
        c.info = Txt("Info", c.transform);
        c.succMark = Img("SuccMark", c.transform);
        Btn("BtnBack", ui.transform, "返回", ui, "Back");
        return ui;
    }

    public static UIAchievementFire AchievementFire()
    {
        var ui = Screen<UIAchievementFire>();
        ui.cg = ui.gameObject.AddComponent<CanvasGroup>();
        ui.imgIcon = Img("Icon", ui.transform);
        // Label is a translated caption, while Title is left empty for the script to write.
        Cap("Label", ui.transform, "获得成就");
        ui.txtTitle = Txt("Title", ui.transform);
        return ui;
    }

    public static UIPopDialog PopDialog()
    {
        var ui = Screen<UIPopDialog>();
        var tr = ui.transform;
        ui.title = Txt("Title", tr);
        ui.context = Txt("Context", tr);
        ui.btnOK = Btn("BtnOK", tr, "确定", ui, "BtnOK").gameObject;
        // BtnOK and BtnOK2 make the same BtnOK call, so whichever is shown, OK does the same
        // thing.
        ui.btnOK2 = Btn("BtnOK2", tr, "确定", ui, "BtnOK").gameObject;
        ui.btnCANCEL = Btn("BtnCANCEL", tr, "取消", ui, "BtnCANCEL").gameObject;
        return ui;
    }

    /// <summary>The loading scene's screen: progress bar and text, loading nextScene.</summary>
    public static UILoading Loading(string nextScene)
    {
        // Unlike the other builders this is not an inactive Screen template: a Canvas root object
        // with UILoading under it and no BG image.
        var canvas = PrefabUtil.UI("Canvas");
        canvas.AddComponent<Canvas>();
        var ui = PrefabUtil.UI("UILoading", canvas.transform).AddComponent<UILoading>();
        ui.nextSceneName = nextScene;
        ui.slider = NewSlider("Slider", ui.transform);
        ui.progress = Txt("Progress", ui.transform);
        return ui;
    }
}
