/*
 * Drives the diamond shop, which offers 5 video ads and 10 image ads a day plus paid packs.
 * UpdateTick resets the daily counters when a new day starts, then derives the remaining views and
 * the video bonus. Ad success callbacks bump a counter, pay, save and refresh. BtnBuy records the
 * pack size so BuySucc can credit it.
 */
using UnityEngine;
using UnityEngine.UI;
using WB01.GD;
using WB01.SD;
using DG.Tweening;

public class UIADShop : UIBase
{
    public GameObject btnEndlessRMBBuy;
    public GameObject labelEndlessSlotout;

    public Text nowsup;
    public Text nextsup;
    public Text vCount, sCount; //视频和 图文 剩余次数
    int _hasV;
    int _hasS;
    int buyNum = -1;

    void Start()
    {
        UpdateTick();
    }

    void UpdateTick()
    {
        MainData.UpdateADTick();
        // The remaining views come from fixed daily caps of 5 video and 10 image ads minus today's
        // counts.
        _hasV = 5 - MainData.role.ADVideoCount;
        _hasS = 10 - MainData.role.ADStaticCount;

        vCount.text = Lng.GetText("今日剩余次数") + "："+ _hasV;
        sCount.text = Lng.GetText("今日剩余次数") + "：" + _hasS;

        // Each video already watched adds 10; for example, ADVideoCount 2 gives _hasV 3, so the
        // current reward is 120 and the next is 130.
        var vc = 100 + (5 - _hasV) * 10;
        nowsup.text = Lng.GetText("当前可获得{0}%的钻石").Replace("{0}",vc.ToString());
        nextsup.text = Lng.GetText("观看广告可将加成提升至{0}%").Replace("{0}", (vc + 10).ToString());

        // The next-bonus line is hidden on the last video and the current line once none remain.
        nextsup.gameObject.SetActive(_hasV > 1);
        nowsup.gameObject.SetActive(_hasV > 0);
    }

	public void BtnBuy(int num)
	{
        // BuySucc credits by the buyNum stored here, not by the result string.
        buyNum = num;
        SDKInterface.BuyRMB(num, BuySucc, BuyFail);

	}
    public void BuySucc(string res)
    {
        // Sizes outside these cases credit nothing but still save and report success.
        switch (buyNum)
        {
            case 6:
                MainData.role.rmb += 700;
                break;
            case 30:
                MainData.role.rmb += 4000;
                break;
            case 68:
                MainData.role.rmb += 10000;
                break;
            case 128:
                MainData.role.rmb += 20000; 
                break;
            case 328:
                MainData.role.rmb += 999999;
                break;

        }
        MainData.SaveGame();

        UIPopDialog.PopOKOnly(Lng.GetText("购买成功"),res,null);
    }
    public void BuyFail(string res)
    {

        UIPopDialog.PopOKOnly(Lng.GetText("购买失败"), res, null);
    }

    public void ADVideo()
    {
		// _hasV comes from the last UpdateTick; at zero the button does nothing.
		if(_hasV > 0)
		{
			// The reward is computed before the ad and captured, so the payout matches the bonus
			// on screen.
			var reward = 100 + (5 - _hasV) * 10;
            SDKInterface.ADShop_ADVideo(() =>
		     {
		         MainData.role.ADVideoCount++;
		         MainData.role.rmb += reward;
		         MainData.SaveGame();
		         UpdateTick();
		         UIPopDialog.PopOKOnly(Lng.GetText("提示"), Lng.GetText("获得{0}钻石").Replace("{0}",reward.ToString()), null);
		     });
		}
    }

	public void ADStatic()
	{
		if (_hasS > 0)
		{
			SDKInterface.ADShop_ADPage(() =>
		    {
				MainData.role.ADStaticCount++;
				MainData.role.rmb += 50;
				MainData.SaveGame();
				UpdateTick();
				UIPopDialog.PopOKOnly(Lng.GetText("提示"), Lng.GetText("获得50钻石"), null);
		    });
		}
	}
}
