/*
 * Turns an ad result string from the SDK into a notice or a success. It checks for "-1", "0", "1"
 * and "2" in that order, the first match wins, and success runs the pending SendAD callback
 * through SDKInterface.OnSucc.
 */
using UnityEngine;

public class SDKReciver : MonoBehaviour
{
    public static SDKReciver instance;
    public System.Action onSucc;

    void Start()
    {
        SDKInterface.SDKInit();
        instance = this;
        // Goes through SDKInterface.OnSucc so the callback stored by SendAD runs and is cleared.
        onSucc = () => SDKInterface.OnSucc(null);
    }

    public void Result(string json)
    {
        if (json.IndexOf("-1") > 0)
        {
            UIPopDialog.PopOKOnly(Lng.GetText("提示"), Lng.GetText("网络不稳定"), null);
        }
        else if (json.IndexOf("0") > 0)
        {
            UIPopDialog.PopOKOnly(Lng.GetText("提示"), Lng.GetText("没有广告"), null);
        }
        else if (json.IndexOf("1") > 0)
        {
            UIPopDialog.PopOKOnly(Lng.GetText("提示"), Lng.GetText("必须看完广告才能得到奖励"), null);
        }
        else if (json.IndexOf("2") > 0)
        {
            onSucc();
        }
        // The lock is cleared for every result, matched or not, so another ad can be requested.
        SDKInterface.isLocked = false;
    }
}
