/*
 * Holds global game state: seed data loaded from a Resources JSON, and the player's GD_Role, which
 * Json.NET serializes into one PlayerPrefs key. LoadGame reads that key or builds and saves a new
 * role, and the mutators here save right after changing it. SDKInterface wraps the native SDK.
 * SendAD allows one ad request at a time through isLocked and stores callbacks that the shared
 * OnSucc or OnFail runs once. Purchases map a diamond amount to a goods id and carry their own
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using WB01.SD;
using WB01.GD;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DG.Tweening;
using WB01;

public class MainData
{
    /// <summary>
    /// role is null until LoadGame or InitRole runs; callers across the game dereference it
    /// directly.
    /// </summary>
    public static GD_Role role;
#region Story

#endregion


#region seeds

    #region SD_

    public static SD_AllSeeds allSeeds = null;

    /// <summary>
    /// 选择具体种子的方式
    /// </summary>
    public enum GMode
    {
        经典普通 = 0,
        故事 = 1,
        锦标赛 = 2,
        无尽 = 3,
    }




    #endregion
#endregion Seeds

#region load seeds

    public static void LoadAllSeeds()
    {
        var ta = Resources.Load<TextAsset>("Data/SD_AllSeeds");
        // LoadAllSeeds must run before any code reads allSeeds.items or allSeeds.achievements.
        allSeeds = JsonConvert.DeserializeObject<SD_AllSeeds>(ta.text);
        Debug.Log("读取种子成功 版本号:" + allSeeds.version+" 创建时间:"+allSeeds.createTime);
    }
#endregion

    /// <summary>
    /// 初始化角色 开始新的游戏  
    /// 只初始化角色相关信息 不包括任何关卡信息
    /// </summary>
    public static void InitRole()
    {
        //初始化角色
        if (role == null)
        {
            role = new GD_Role();

        }

        // Every field below is reset even when an existing role object is reused.
        role.items = new Dictionary<int, int>();
        role.rmb = 708888888;
        role.story = null;
        role.match = null;
        role.endless = null;
        role.achievements = new Dictionary<int, int>();
        role.storySaves = new List<GD_Story>();
        // storySaves starts with three null entries, so its count is 3 before any story is stored.
        role.storySaves.Add(null);
        role.storySaves.Add(null);
        role.storySaves.Add(null);
        // A new save has been away for no time yet.
        role.prevTimeTick = (float)GameUtil.SystemTime();
     
    }

    public static void SaveGame()
    {
        string json = JsonConvert.SerializeObject(role);

        // The whole role goes in as one JSON string under "SaveData", the same key LoadGame
        // checks.
        PlayerPrefs.SetString("SaveData", json);
        Debug.Log("保存成功");
    }

    public static void LoadGame()
    {
        if (PlayerPrefs.HasKey("SaveData"))
        {
            var str = PlayerPrefs.GetString("SaveData");
            role = JsonConvert.DeserializeObject<GD_Role>(str);
            Debug.Log("读取成功");
        }
        else
        {
            InitRole();
            Debug.Log("没有存档，创建新存档");
            SaveGame();
        }
    }



    /// <summary>
    /// 广告计数更新 每天重置次数
    /// </summary>
    public static void UpdateADTick()
    {
        // Day numbers are compared; for example, adTick 100 and now 101 give dt 1, which zeroes
        // both counters and saves. A dt of 0 or below changes nothing.
        var now = GameUtil.SystemDay();
        var dt = now - (int)role.adTick;
        if (dt >= 1)
        {
            role.adTick = now;
            role.ADVideoCount = 0;
            role.ADStaticCount = 0;
            SaveGame();
        }
    }

    /// <summary>
    /// These are session statics and are not saved; _adTick starts at 0, so the first call passes
    /// the gap test whenever now exceeds 30.
    /// </summary>
    static double _adTick;
    static int _adCount;

    /// <summary>
    /// 战斗界面广告 休息半分钟 播一次
    /// </summary>
    public static void ShowBattleADPage()
    {
        _adCount++;

        var now = GameUtil.SystemTime();
        // An ad page is sent only when more than 30 SystemTime units have passed since the last
        // one; the check restamps _adTick and clears the count.
        if (_adCount >= 0 && now -  _adTick > 30)
        {
            _adTick = now;
            _adCount = 0;
            SDKInterface.Battle_ADPage();
        }
    }



    public static void AddGatherData(string id, int addVal, int type, int diff = -1)
    {
        if (role.dataGather == null)
        {
            role.dataGather = new Dictionary<string, int>();
        }

        // diff 1 to 3 prefixes the id, and any other value, the default -1 included, leaves it as
        // it is. For example, id "3" with diff 2 and type 1 gives the key "困难3_1".
        switch (diff)
        {
            case 1:
                id = "简单" + id;
                break;
            case 2:
                id = "困难" + id;
                break;
            case 3:
                id = "疯狂" + id;
                break;
        }
        var key = id + "_" + type;
        int val = 0;
        // A missing key leaves val at 0, so the first call stores addVal.
        role.dataGather.TryGetValue(key, out val);
        val += addVal;

        role.dataGather[key] = val;
        // Reports both the running total and the increment, then saves.
        SDKInterface.GatherData(id, val, addVal, type);
        SaveGame();
    }


}

public class SDKInterface
{

    /// <summary>
    /// isLocked is set when an ad request is sent and cleared by OnSucc, OnFail or
    /// SDKReciver.Result. While it is set, SendAD drops new requests without storing their
    /// callbacks.
    /// </summary>
    public static bool isLocked = false;

    public static SdkCallBack sdkCB;

    public static void SDKInit()
    {
        if (sdkCB == null)
        {
            // Creates the shared callback only once; it routes ad results to OnSucc and OnFail.
            sdkCB = new SdkCallBack(OnSucc,OnFail);
            SDK.Instance.Init(sdkCB, null);
        }
    }

    static System.Action _onSucc;
    static System.Action _onFail;
    static void SendAD(int cmd, System.Action onSucc, System.Action onFail = null)
    {
        SDKInit();
        if (!isLocked)
        {
            isLocked = true;
            // Only one callback pair is pending at a time, stored before the request goes out.
            _onSucc = onSucc;
            _onFail = onFail;
            SDK.Instance.U3dToSdk(cmd, null, sdkCB, null);
        }
    }

    static System.Action<string> fb;
    static System.Action<string> fc;
    /// 1008 离线双倍激励视频
    public static void OfflineView_Double(System.Action onSucc)
    {
        SendAD(1008, onSucc);
	}

    /// 1004 商城视频                          
    public static void ADShop_ADVideo(System.Action onSucc)
    {
        SendAD(1004, onSucc);
    }

    /// 1005 商城图文                          
    public static void ADShop_ADPage(System.Action onSucc)
    {
        SendAD(1005, onSucc);
    }

    /// 1020 暂停菜单图文页面
    public static void BattlePause_ADPage()
    {
        SendAD(1020, null);
    }

    /// 1021 战斗教学图文页面
    public static void BattleGuide_ADPage()
    {
        SendAD(1021, null);
    }
    /// 1022 战斗图文页面
    public static void Battle_ADPage()
    {
        SendAD(1022, null);
    }

    /// 1007 大间隔奖励视频
    public static void ADBigReward_ADVideo(System.Action onSucc)
    {
        SendAD(1007, onSucc);
    }

    /// 1003 战斗通关视频
    public static void BattleWin_ADVideo(System.Action onSucc)
    {
        SendAD(1003, onSucc);
    }

    /// 1009 6钻石购买
    /// 1010 30钻石购买
    /// 1011 68钻石购买
    /// 1012 128钻石购买
    /// 1013 328钻石购买
    public static void BuyRMB(int num, System.Action<string> onSucc, System.Action<string> onFail)
    {
        // Amounts outside the five cases leave cmd at 0, which is still sent as "goodsid=0".
        int cmd = 0;
        switch (num)
        {
            case 6:
                cmd = 1009;
                break;
            case 30:
                cmd = 1010;
                break;
            case 68:
                cmd = 1011;
                break;
            case 128:
                cmd = 1012;
                break;
            case 328:
                cmd = 1013;
                break;
        }
        SDKInit();

        // Purchases get a fresh callback for each call, so they do not use isLocked or the stored
        // ad callbacks.
        SdkCallBack callback = new SdkCallBack(onSucc, onFail);
        SDK.Instance.CallPay("goodsid=" + cmd + "", callback, null);
    }

    public static void OnSucc(string val)
    {
        isLocked = false;
        // The callback is cleared before it is invoked, so a second success result does not run it
        // again.
        var func = _onSucc;
        _onSucc = null;
        if (func != null)
        {
            func();
        }
    }

    public static void OnFail(string val)
    {
        isLocked = false;
        var func = _onFail;
        _onFail = null;
        // A failure shows the SDK's message, and the fail callback runs only after the player
        // presses OK.
        UIPopDialog.PopOKOnly(Lng.GetText("提示"), val, () =>
         {
             if (func != null)
             {
                 func();
             }
         });
    }


    [System.Runtime.InteropServices.DllImport("__Internal")]
    static extern void SdkYmGatherData(string id, int val, int addVal, int type);

    public static void GatherData(string id, int val, int addVal, int type)
    {
        var cmd = "";
        // 0是开始关卡
        // 1是完成关卡
        // 2是失败
        switch (type)
        {
            case 0:
                cmd = "开始";
                break;
            case 1:
                cmd = "完成";
                break;
            case 2:
                cmd = "失败";
                break;
        }
        Debug.Log("[Gahter]" + id + " " + val + " type:" + cmd);
        // The native gather call is made only in the iOS player; other platforms only log.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SdkYmGatherData(id, val, addVal, type);
        }
    }
}
