/*
 * Runs a slot-machine bonus popup. After a rewarded video succeeds, OnAD rolls a multiplier and
 * plays the matching animation. The animation's COMPLETE event then reveals the OK button and the
 * prize label. Closing passes rate to the success callback from SetData, and PayRole credits
 * baseReward times a rate and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using DragonBones;

public class UIBigADReward : UIBase
{
    public UnityArmatureComponent anim;
    public GameObject btnAD, btnOK;
    public Text titleX;

    System.Action<int> onSucc;
    System.Action onFail;

    /// <summary>
    /// Keeps COMPLETE events from before PlayAnim from revealing the OK button.
    /// </summary>
    bool animPlayed = false;

    public static int baseReward = 50;

    int rate;

    void Start()
    {
        anim.AddDBEventListener(EventObject.COMPLETE, HandlerEvent);
        btnAD.SetActive(true);
        btnOK.SetActive(false);
        titleX.gameObject.SetActive(false);
    }

    protected virtual void HandlerEvent(string type,EventObject eventObject)
    {
        if (type == EventObject.COMPLETE )
        {
            if (animPlayed)
            {
                btnOK.SetActive(true);
                titleX.gameObject.SetActive(true);
            }
        }
    }

    public void SetData(System.Action<int> succ, System.Action fail)
    {
        this.onSucc = succ;
        this.onFail = fail;
    }

    /// <summary>The prize the story and tournament win views pay: baseReward * rate diamonds, saved.</summary>
    public static void PayRole(int rate)
    {
        MainData.role.rmb += baseReward * rate;
        MainData.SaveGame();
    }


    public void OnAD()
    {
        SDKInterface.ADBigReward_ADVideo(() =>
        {
            btnAD.SetActive(false);
            rate = GetRate();
            // For example, rate 5 shows "x250" with the base of 50.
            titleX.text = "x" + baseReward * rate;
            PlayAnim();
        });
    }

    public void PlayAnim()
    {
        // Needs an animation named for each possible rate (slotmachin2, 3, 5, 10, 50, 100), played
        // once.
        anim.animation.Play("slotmachin" + rate, 1);
        animPlayed = true;
    }

    public void BtnClose()
    {
        // Requires SetData to have supplied onSucc before the button is pressed.
        onSucc(rate);
        CloseUI();
    }
    public void BtnCloseFail()
    {
        onFail();
        CloseUI();
    }

    public int GetRate()
    {
        var res = 2;

        // wav is 0 to 9999: 0–1 gives 100 (2 in 10000), 2–10 gives 50, 11–100 gives 10, 101–1000
        // gives 5, 1001–5000 gives 3, and the rest give 2.
        var wav = Random.Range(0, 10000);
        if (wav <= 1) res = 100;
        else if (wav <= 10) res = 50;
        else if (wav <= 100) res = 10;
        else if (wav <= 1000) res = 5;
        else if (wav <= 5000) res = 3;
        else res = 2;
        return res;
    }


}
