/*
 * Drives the battle screen's HUD. InitUI builds one item button per seed item and hides every
 * panel. SetData builds one build-unit button per unit id and binds the team whose gold and
 * population Update mirrors into labels. The pause, start description and endless views set
 * Time.timeScale to 0, and the dialog does so only when given no duration. Item use and the shop's
 * close callback both end in UpdateView, which reads stored item counts. UIBattle_BtnAddHuman
 * drives one build button against the build queue of team key 0 in owner.gd.teamDict.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using WB01.GD;
using WB01.SD;

public class UIBattle : UIBase
{
    public Text lMoney;
    public Text lPeople;
    public Text lPopText;

    public Button btnSeed;
    public Sprite[] sprites;

    public Image blackMark;
    public GameObject lockScreen;
    public UIBattle_BtnAddHuman btnCreateUnit;

    private GBattle owner;
    private GD_Team gd;
    private GD_Team _gd;

    public ItemBuffCell ibc;
    public UIBattle_UserInterface userInterface;

    public UIBattle_ViewPause viewPause;
    public UIBattle_ViewAlert viewAlert;
    public UIBattle_ViewPopDialog viewDialog;
    public UIBattle_ViewEndless viewEndless;

    bool hasInit = false;
    void Start()
    {
        InitUI();

    }
    Dictionary<int, Button> itemDict = new Dictionary<int, Button>();
    void InitUI() {
        // hasInit makes InitUI run once; the public show methods call it too, because they may be
        // reached before Start has run on this object.
        if (hasInit) return;
        hasInit = true;
        lockScreen.SetActive(false);
        viewPause.gameObject.SetActive(false);
        viewAlert.gameObject.SetActive(false);
        viewEndless.gameObject.SetActive(false);
        viewDialog.gameObject.SetActive(false);

        btnSeed.gameObject.SetActive(false);
        ibc.gameObject.SetActive(false);
        // Each item key gets a clone of the hidden btnSeed template, and the lambda captures the
        // per-iteration kv, so every button passes its own key to UseItem. UpdateView indexes
        // itemDict by every item key, so it must not run before this loop.
        foreach (var kv in MainData.allSeeds.items){
            var btn = GameObject.Instantiate(btnSeed, btnSeed.transform.parent);

            itemDict[kv.Key] = btn;
            btn.onClick.AddListener(() => {
                this.UseItem(kv.Key);
            });
        }
        lPopText.gameObject.SetActive(false);
        UpdateView();
        userInterface.gameObject.SetActive(false);
    }

    public void MarkFadeOut() {
        blackMark.gameObject.SetActive(true);
        blackMark.color = Color.black;
        // SetUpdate(true) runs the fade on unscaled time, so it completes even while timeScale is
        // 0. The mark goes from opaque black to transparent over 2 seconds after a 0.1 second
        // delay, and is then deactivated.
        blackMark.DOFade(0, 2).SetUpdate(true).SetDelay(0.1f).OnComplete(() => {
            blackMark.gameObject.SetActive(false);
        });
    }
    public void ShowViewPause() {
        InitUI();
        viewPause.UpdateView(GBattle.instance.mode, this);
        viewPause.gameObject.SetActive(true);
        Time.timeScale = 0;
        SDKInterface.BattlePause_ADPage();
    }
    /// <summary>
    /// Seconds left before the open dialog closes itself; 0 means no countdown is running.
    /// </summary>
    float _popDt = 0;
    public void PopDialog(string txt, int headId, float dur, Action onClose) {
        InitUI();
        viewDialog.gameObject.SetActive(true);
        viewDialog.UpdateView(this, txt, headId, onClose);
        // A zero duration pauses the game and waits for the OK button. Any other value keeps time
        // running and lets Update close the dialog, so dur 3 closes it after about 3 seconds of
        // scaled time.
        if (dur == 0){
            Time.timeScale = 0;
            _popDt = 0;
        } else {
            _popDt = dur;
        }
    }

    public void SetData(GBattle owner,GD_Team gd, List<int> units) {
        btnCreateUnit.gameObject.SetActive(false);
        this.owner = owner;
        for (int i = 0; i < units.Count; i++)
        {
            // units[i] is both the key into allSeeds.units and the index into sprites, so sprites
            // must be ordered by unit id.
            var sd = MainData.allSeeds.units[units[i]];
            var obj = GameObject.Instantiate(btnCreateUnit, btnCreateUnit.transform.parent);
            obj.name = "BtnCreateUnit_" + i;
            obj.gameObject.SetActive(true);
            obj.gameObject.GetComponentInChildren<Text>().text = sd.cost.ToString();
            obj.GetComponent<Image>().sprite = sprites[units[i]];
            obj.sd = sd;
            obj.owner = owner;

        }
        this.gd = gd;

        // _gd starts as a fresh team and holds the values last written to the labels, so Update
        // rewrites text only when gold or population change.
        _gd = new GD_Team();
    }
    public GameObject startDesc;
    public Text startDescText;
    public void ShowStartDesc(string text)
    {
        InitUI();
        text = text.Replace("<BR>", "\n");
        startDescText.text = text;
        startDesc.SetActive(true);
        Time.timeScale = 0;
    }
    /// <summary>
    /// Shared close path for the start description, pause and dialog panels. It resumes time at
    /// scale 1 whatever the scale was before.
    /// </summary>
    public void HideStartDesc() {
        startDesc.SetActive(false);
        viewPause.gameObject.SetActive(false);
        viewDialog.gameObject.SetActive(false);

        Time.timeScale = 1;
    }
    public void ShowEndless() {
        InitUI();
        Time.timeScale = 0;
        viewEndless.UpdateView();
        viewEndless.gameObject.SetActive(true);
    }
    public void PopText(string text, int headId,float duration) {
        // Goes through PopDialog with a five-second duration, so time keeps running and the dialog
        // closes itself.
        PopDialog(text, headId, 5, null);
    }

    void Update(){
        if(_popDt > 0){
            // Time.deltaTime is scaled, so the countdown halts while the game is paused. When it
            // reaches zero, BtnOK closes the dialog and runs its onClose.
            _popDt -= Time.deltaTime;
            if(_popDt <= 0){
                viewDialog.BtnOK();
            }
        }
        // Labels stay untouched until SetData has supplied a team.
        if (gd == null)
        {
            return;
        }
        if (_gd.gold != gd.gold)
        {
            _gd.gold = gd.gold;
            lMoney.text = gd.gold.ToString();
        }
        if (_gd.curPeople != gd.curPeople || _gd.maxPeople != gd.maxPeople)
        {
            _gd.curPeople = gd.curPeople;
            _gd.maxPeople = gd.maxPeople;
            // Shown as current/max, for example 4/10.
            lPeople.text = gd.curPeople + "/" + gd.maxPeople;
        }
    }
    public DOTweenAnimation animShow;
    public bool isShown;
    public void ShowItems() {
        if (!isShown) {
            // DORestart rewinds the show tween so it plays from the start each time the panel
            // opens; a call while the panel is shown collapses it instead.
            animShow.DORestart();
            animShow.DOPlay();
            isShown = true;
        } else {
            HideItems();
        }
    }
    public void HideItems() {
        if (isShown) {
            isShown = false;
            // Collapses the panel by tweening only the x scale to 0 over 0.2 seconds. isShown is
            // cleared first, so repeated calls start no extra tween.
            DOTween.To(() => {
                return animShow.transform.localScale.x;
            }, (val) => {
                animShow.transform.localScale = new Vector3(val,1,1);
            }, 0, 0.2f);

        }
    }
    public void OpenShop() {
        // The shop runs with the battle paused. Its close callback resumes time, refreshes item
        // counts a purchase may have changed, and replays GAudio.关卡中 as background music.
        Time.timeScale = 0;
        var view = UIManager.instance.GetView<UIShop>();
        view.onCloseUI = () => {
            Time.timeScale = 1;
            UpdateView();
            GAudio.PlayBGM(GAudio.关卡中);
        };
        view.Show();
    }
    public void UseItem(int sid) {
        // After GBattle applies the item, UpdateView hides the button if its count dropped to 0,
        // the item panel collapses and the game is saved.
        GBattle.instance.UseItem(sid);
        UpdateView();
        HideItems();
        MainData.SaveGame();
    }

    public void UpdateView(){
        foreach (var kv in MainData.allSeeds.items)
        {
            var btn = itemDict[kv.Key];
            int nump = MainData.role.GetItemNum(kv.Key);
            btn.gameObject.SetActive(nump > 0);
            // itemIcons is indexed by key - 1, so item keys start at 1: key 1 uses icon 0.
            btn.GetComponent<Image>().sprite = GSpritesData.instance.itemIcons[kv.Key - 1];
            btn.GetComponentInChildren<Text>(true).text = nump.ToString();
            btn.name = "Item_" + kv.Key;
        }
    }
}


/// <summary>
/// One build button per unit type, cloned by UIBattle.SetData, which assigns sd and owner; Update
/// does nothing until owner is set.
/// </summary>
public class UIBattle_BtnAddHuman : MonoBehaviour
{
    public Button btn;
    public Button btnCancel;
    public Text tCount;
    public Image btnP;
    public Image bg;
    public SD_Unit sd;
    public GBattle owner;

    /// <summary>
    /// Last count written to tCount; starting at -1 forces the first write.
    /// </summary>
    int pc = -1;
    void Update(){
        if (owner == null) {
            return;
        }
        GD_Team h = owner.gd.teamDict[0];
        int bc = this.CountBuilding();
        btnCancel.gameObject.SetActive(bc > 0);
        tCount.gameObject.SetActive(bc > 0);
        if(pc != bc){
            pc = bc;
            tCount.text = pc.ToString();
        }

        // If this unit heads the queue with time left, the fill is buildDt / (costTime *
        // buildTimeRate); buildDt 2.5, costTime 10 and rate 0.5 give 0.5. Another unit in the
        // queue gives a full bar, and an empty queue gives an empty one.
        if (h.buildDt > 0 && h.buildList.Count > 0 && h.buildList[0] == sd.id)
        {
            btnP.fillAmount = h.buildDt / (sd.costTime * h.buildTimeRate);
        }
        else if (h.buildList.Count > 0)
        {
            btnP.fillAmount = 1;
        }
        else
        {
            btnP.fillAmount = 0;
        }
        // The background turns red only when this unit is not at the head of the queue and
        // CheckCost fails for team 0.
        if (h.buildList.Count> 0 && h.buildList[0] == sd.id)
        {
            bg.color = Color.white;
        }else if (owner.CheckCost(sd, 0))
        {
            bg.color = Color.white;
        }
        else
        {
            bg.color = Color.red;
        }
    }
    public int CountBuilding() {
        GD_Team h = owner.gd.teamDict[0];
        int c = 0;
        for (int i = 0; i < h.buildList.Count; i++)
        {
            if (h.buildList[i] == sd.id)
            {
                c++;
            }
        }
        return c;
    }
    public void CancelBuild() {
        GD_Team h = owner.gd.teamDict[0];
        // Scanning from the end removes the most recently queued entry of this type. The break
        // limits each call to one refunded entry.
        for (int i = h.buildList.Count - 1; i >= 0; i--)
        {
            if(h.buildList[i] == sd.id){
                h.buildList.RemoveAt(i);
                h.gold += sd.cost;
                // Refreshes the count and fill at once instead of waiting for the next frame.
                Update();

                // Index 0 is the entry under construction, so removing it resets the team's build
                // timer through ResetBuildDt.
                if (i == 0) {
                    owner.ResetBuildDt(h);
                }
                break;
            }
        }
    }
    public void UnitBuilding() {
        // Queues for team 0 only when CheckCost passes; otherwise the click does nothing.
        if (owner.CheckCost(sd, 0)) {
            owner.BuildUnit(sd.id, 0);
        }
    }
}
