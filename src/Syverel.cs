/*
 * Routes game calls for init, login, payment, logout, app exit and numbered commands through the
 * SDK singleton to one platform implementation, chosen on first use from Application.platform. On
 * Android each call becomes a static Java call on a fixed class, and an AndroidJavaProxy carries
 * the success and fail delegates back. On iOS each call becomes an internal native call that
 * receives a generated key and two static callbacks; the key finds the stored SdkCallBack in a
 * shared static dictionary. On other platforms each call is logged, and the mode set by SetDebug
 * decides whether the success or fail delegate receives defaultActionParam. Passing a null
 * SdkCallBack skips result reporting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AOT;
using LitJson;

/// <summary>
/// sdk 接口类
/// </summary>
public interface ISDK
{
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    void Init(SdkCallBack sdkCallBack, string defaultActionParam);

    /// <summary>
    /// 登陆
    /// </summary>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    void Login(SdkCallBack sdkCallBack, string defaultActionParam);

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="param">支付参数</param>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    void CallPay(string param, SdkCallBack sdkCallBack, string defaultActionParam);

    /// <summary>
    /// 退出账号
    /// </summary>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    void Logout(SdkCallBack sdkCallBack, string defaultActionParam);

    /// <summary>
    /// 退出游戏
    /// </summary>
    void ExitApp();

    /// <summary>
    /// 发送数据到原生
    /// </summary>
    /// <param name="cmd">方法号</param>
    /// <param name="data">数据</param>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    void U3dToSdk(int cmd, object data,SdkCallBack sdkCallBack, string defaultActionParam);
}

/// <summary>
/// sdk回调类
/// </summary>
public class SdkCallBack
{
    /// <summary>
    /// 成功回调
    /// </summary>
    public Action<string> successAction { get; }

    /// <summary>
    /// 失败回调
    /// </summary>
    public Action<string> failAction { get; }

    /// <summary>
    /// 构造器
    /// </summary>
    /// <param name="successAction">成功回调</param>
    /// <param name="failAction">失败回调</param>
    public SdkCallBack(Action<string> successAction, Action<string> failAction)
    {
        // Either action may be null; every platform then ignores that outcome.
        this.failAction = failAction;
        this.successAction = successAction;
    }
}

/// <summary>
/// 调用代理类
/// </summary>
public sealed class SDK : ISDK
{
    /// <summary>
    /// sdk是否成功或失败
    /// </summary>
    public enum Type
    {
        // 成功
        suc,
        // 失败
        fail,
        // 不进行处理
        none
    }

    /// <summary>
    /// isdk锁
    /// </summary>
    private object _lock = new object();

    /// <summary>
    /// sdk是否成功或失败
    /// </summary>
    internal Type type { get; set; } = Type.none;

    /// <summary>
    /// isdk中基运行平台调用类
    /// </summary>
    private ISDK _isdk { get; set; }

    /// <summary>
    /// isdk中基运行平台调用类属性
    /// </summary>
    private ISDK isdk
    {
        get
        {
            // Double-checked locking: the unlocked test skips the lock once the implementation
            // exists, and the second test inside the lock stops two first callers from each
            // creating one.
            if (_isdk == null)
            {
                lock (_lock)
                {
                    if (_isdk == null)
                    {
                        // Chosen once per process: Android and iPhone players get the native
                        // bridges, while the editor and every other platform get the logging
                        // implementation Other.
                        if (Application.platform == RuntimePlatform.Android)
                        {
                            _isdk = new Android();
                        }
                        else if (Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            _isdk = new IOS();
                        }
                        else
                        {
                            _isdk = new Other();
                        }
                    }
                }
            }

            return _isdk;
        }
    }

    /// <summary>
    /// 改变成执行成功还是失败
    /// </summary>
    /// <param name="type">suc表示成功，fail表示失败，none表示不进行处理</param>
    public void SetDebug(Type type)
    {
        // Only Other reads this value, to pick the success delegate (suc), the fail delegate
        // (fail) or neither (none, the default); the Android and iOS paths ignore it.
        this.type = type;
    }

    /// <summary>
    /// 调用代理类
    /// </summary>
    public static SDK Instance { get; } = new SDK();

    /// <summary>
    /// 构造函数
    /// </summary>
    private SDK()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    public void Init(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        // Each public method forwards its arguments unchanged to the lazily created platform
        // implementation, so whichever method is called first triggers the platform choice.
        isdk.Init(sdkCallBack, defaultActionParam);
    }

    /// <summary>
    /// 登陆
    /// </summary>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    public void Login(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        isdk.Login(sdkCallBack, defaultActionParam);
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="param">支付参数</param>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    public void CallPay(string param, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        isdk.CallPay(param, sdkCallBack, defaultActionParam);
    }

    /// <summary>
    /// 退出账号
    /// </summary>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    public void Logout(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        isdk.Logout(sdkCallBack, defaultActionParam);
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void ExitApp()
    {
        isdk.ExitApp();
    }

    /// <summary>
    /// 发送数据到原生
    /// </summary>
    /// <param name="cmd">方法号</param>
    /// <param name="data">数据</param>
    /// <param name="sdkCallBack">sdk回调类</param>
    /// <param name="defaultActionParam">default回调数据</param>
    public void U3dToSdk(int cmd, object data,SdkCallBack sdkCallBack, string defaultActionParam)
    {
        isdk.U3dToSdk(cmd, data, sdkCallBack, defaultActionParam);
    }
}

/// <summary>
/// android平台调用类
/// </summary>
internal sealed class Android : ISDK
{
    private AndroidJavaClass lanreroSdk;
    /// <summary>
    /// Fully qualified name of the Java class whose static methods init, login, callPay, logout,
    /// exitApp and u3dToSdk receive every Android call.
    /// </summary>
    private string JAVA_CLASS = "com.syverel.alone.Unity";
    private string[] defaultParam = new string[] { "0" };

    public Android()
    {
        // Created once, because SDK keeps this Android instance for the rest of the process, so
        // every call reuses the same Java class handle.
        lanreroSdk = new AndroidJavaClass(JAVA_CLASS);
    }

    public void CallPay(string param, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        // With no callback the Java method is called without the trailing UnityCallBack argument,
        // so the Java side needs both signatures; defaultActionParam is never passed to Java on
        // either path.
        if (sdkCallBack == null)
        {
            lanreroSdk.CallStatic("callPay", param);
        }
        else
        {
            // A new proxy is made for each call to wrap its two delegates; Java reports the
            // outcome by calling onSuccess or onFail on that proxy.
            AndroidCallBack scb = new AndroidCallBack(sdkCallBack.successAction, sdkCallBack.failAction);
            lanreroSdk.CallStatic("callPay", param, scb);
        }
    }

    public void ExitApp()
    {
        lanreroSdk.CallStatic("exitApp");
    }

    public void Init(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            lanreroSdk.CallStatic("init");
        }
        else
        {
            AndroidCallBack scb = new AndroidCallBack(sdkCallBack.successAction, sdkCallBack.failAction);
            lanreroSdk.CallStatic("init", scb);
        }
    }

    public void Login(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            lanreroSdk.CallStatic("login");
        }
        else
        {
            AndroidCallBack scb = new AndroidCallBack(sdkCallBack.successAction, sdkCallBack.failAction);
            lanreroSdk.CallStatic("login", scb);
        }
    }

    public void Logout(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            lanreroSdk.CallStatic("logout");
        }
        else
        {
            AndroidCallBack scb = new AndroidCallBack(sdkCallBack.successAction, sdkCallBack.failAction);
            lanreroSdk.CallStatic("logout", scb);
        }
    }

    public void U3dToSdk(int cmd, object data, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        // Packs the command number and payload into one JSON string; for example cmd 3 with data
        // "abc" becomes {"cmd":3,"data":"abc"}. Capacity 2 matches the two keys.
        Dictionary<string, object> dic = new Dictionary<string, object>(2);
        dic["cmd"] = cmd;
        dic["data"] = data;

        if (sdkCallBack == null)
        {
            lanreroSdk.CallStatic("u3dToSdk", JsonMapper.ToJson(dic));
        }
        else
        {
            AndroidCallBack scb = new AndroidCallBack(sdkCallBack.successAction, sdkCallBack.failAction);
            lanreroSdk.CallStatic("u3dToSdk", JsonMapper.ToJson(dic), scb);
        }
    }
}

/// <summary>
/// android平台与unity通信代理类
/// </summary>
internal class AndroidCallBack : AndroidJavaProxy
{
    private Action<string> suc;
    private Action<string> fail;

    /// <summary>
    /// Implements the Java interface named in the base constructor; Unity routes Java calls of that
    /// interface's methods to the methods here with the same name and argument types.
    /// </summary>
    internal AndroidCallBack(Action<string> suc, Action<string> fail) : base("com.syverel.alone.UnityCallBack")
    {
        this.suc = suc;
        this.fail = fail;
    }

    /// <summary>
    /// Java calls this with the result string, which goes to the success delegate if one was given.
    /// </summary>
    internal void onSuccess(string param)
    {
        if (suc != null)
        {
            suc(param);
        }
    }

    internal void onFail(string param)
    {
        if (fail != null)
        {
            fail(param);
        }
    }
}

/// <summary>
/// ios平台回调包装类
/// </summary>
internal class IosCallBack
{
    /// <summary>
    /// Holds a success and a fail delegate and invokes whichever is non-null, in the same shape as
    /// AndroidCallBack but without a Java interface.
    /// </summary>
    private Action<string> suc;
    private Action<string> fail;

    internal IosCallBack(Action<string> suc, Action<string> fail)
    {
        this.suc = suc;
        this.fail = fail;
    }

    internal void onSuccess(string param)
    {
        if (suc != null)
        {
            suc(param);
        }
    }

    internal void onFail(string param)
    {
        if (fail != null)
        {
            fail(param);
        }
    }
}

/// <summary>
/// ios平台调用类
/// </summary>
internal sealed class IOS : ISDK
{
    /// <summary>
    /// 回调信息
    /// </summary>
    private static readonly Dictionary<string, SdkCallBack> callBack = new Dictionary<string, SdkCallBack>();

    /// <summary>
    /// Guards the static callBack dictionary, which AddCallBack fills and the two native callbacks
    /// drain.
    /// </summary>
    private static object obj = new object();

    /// <summary>
    /// 在ios bundle包中实现-初始化
    /// </summary>
    /// <param name="key">执行成功与失败回调的key</param>
    /// <param name="os">执行成功回调</param>
    /// <param name="of">执行失败回调</param>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void lanreroInit(string key, OnSuccess os, OnFail of);

    /// <summary>
    /// 在ios bundle包中实现-登陆
    /// </summary>
    /// <param name="key">执行成功与失败回调的key</param>
    /// <param name="os">执行成功回调</param>
    /// <param name="of">执行失败回调</param>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void lanreroLogin(string key, OnSuccess os, OnFail of);

    /// <summary>
    /// 在ios bundle包中实现-充值
    /// </summary>
    /// <param name="param">参数</param>
    /// <param name="key">执行成功与失败回调的key</param>
    /// <param name="os">执行成功回调</param>
    /// <param name="of">执行失败回调</param>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void lanreroCallPay(string param, string key, OnSuccess os, OnFail of);

    /// <summary>
    /// 在ios bundle包中实现-退出账号
    /// </summary>
    /// <param name="key">执行成功与失败回调的key</param>
    /// <param name="os">执行成功回调</param>
    /// <param name="of">执行失败回调</param>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void lanreroLogout(string key, OnSuccess os, OnFail of);

    /// <summary>
    /// 在ios bundle包中实现-退出游戏
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void lanreroExitApp();

    /// <summary>
    /// 在ios bundle包中实现-发送方法
    /// </summary>
    /// <param name="cmd">方法号</param>
    /// <param name="data">数据</param>
    /// <param name="key">执行成功与失败回调的key</param>
    /// <param name="os">执行成功回调</param>
    /// <param name="of">执行失败回调</param>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void lanreroU3dToSdk(int cmd, string data, string key, OnSuccess os, OnFail of);

    /// <summary>
    /// ios平台与原生通信代理类 - 成功回调
    /// </summary>
    /// <param name="key">成功与失败回调的key</param>
    /// <param name="param">成功返回的参数</param>
    [MonoPInvokeCallback(typeof(OnSuccess))]
    private static void onSuccess(string key, string param)
    {
        // Static and marked MonoPInvokeCallback because, under AOT, native code can call back into
        // managed code only through static methods marked this way; the key tells which caller's
        // SdkCallBack to run.
        lock (obj)
        {
            if (callBack.ContainsKey(key))
            {
                SdkCallBack scb = callBack[key];
                // The entry is removed before its delegate runs, so each key fires at most once:
                // whichever of onSuccess and onFail arrives first consumes it, and a later
                // callback with that key finds nothing and returns.
                callBack.Remove(key);
                // A null success delegate simply ignores that outcome.
                if (scb.successAction != null)
                {
                    scb.successAction(param);
                }
            }
        }
    }

    /// <summary>
    /// ios平台与原生通信代理类 - 失败回调
    /// </summary>
    /// <param name="key">成功与失败回调的key</param>
    /// <param name="param">失败返回的参数</param>
    [MonoPInvokeCallback(typeof(OnFail))]
    private static void onFail(string key, string param)
    {
        lock (obj)
        {
            // Same consume-once lookup as onSuccess, but runs the fail delegate.
            if (callBack.ContainsKey(key))
            {
                SdkCallBack scb = callBack[key];
                callBack.Remove(key);
                // A null fail delegate simply ignores that outcome.
                if (scb.failAction != null)
                {
                    scb.failAction(param);
                }
            }
        }
    }

    /// <summary>
    /// 添加回调事件
    /// </summary>
    /// <param name="key">方法标识</param>
    /// <param name="scb">方法回调</param>
    /// <returns>返回这一组key</returns>
    private string AddCallBack(string key,SdkCallBack scb)
    { 
        lock (obj)
        {
            // The GUID suffix makes every key unique, so overlapping calls of the same operation
            // keep separate entries; two Login calls store Login_<guid1> and Login_<guid2>. An
            // entry stays until native code reports back with its key.
            key = string.Format("{0}_{1}", key, Guid.NewGuid().ToString());
            callBack[key] = scb;
            return key;
        }
    }


    //成功回调
    internal delegate void OnSuccess(string key, string param);

    //失败回调
    internal delegate void OnFail(string key, string param);

    public void CallPay(string param, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            // With no SdkCallBack nothing is stored, and native code receives a null key and null
            // function pointers.
            lanreroCallPay(param, null, null, null);
        }
        else
        {
            // The entry is stored before the native call, so a callback made synchronously during
            // that call already finds its key.
            string key = AddCallBack("CallPay", sdkCallBack);
            lanreroCallPay(param, key, onSuccess, onFail);
        }
    }

    public void ExitApp()
    {
        lanreroExitApp();
    }

    public void Init(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            lanreroInit(null, null, null);
        }
        else
        {
            // Same registration pattern as CallPay, with the operation name as the key prefix.
            lanreroInit(AddCallBack("Init", sdkCallBack), onSuccess, onFail);
        }
    }

    public void Login(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            lanreroLogin(null, null, null);
        }
        else
        {
            lanreroLogin(AddCallBack("Login", sdkCallBack), onSuccess, onFail);
        }
        
    }

    public void Logout(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            lanreroLogout(null, null, null);
        }
        else
        {
            lanreroLogout(AddCallBack("Logout",sdkCallBack), onSuccess, onFail);
        }
        
    }

    public void U3dToSdk(int cmd, object data, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        if (sdkCallBack == null)
        {
            // Unlike the Android path, data is sent as its ToString() text rather than JSON, a
            // null value becomes an empty string, and cmd travels as a separate int.
            lanreroU3dToSdk(cmd, data == null ? "" : data.ToString(), null, null, null);
        }
        else
        {
            string key = AddCallBack("U3dToSdk", sdkCallBack);
            lanreroU3dToSdk(cmd, data == null ? "" : data.ToString(), key, onSuccess, onFail);
        }
    }
}

/// <summary>
/// 其他平台 调用类
/// </summary>
internal sealed class Other : ISDK
{
    public void CallPay(string param, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        // Each Other method logs a warning so the call shows up outside Android and iOS. It then
        // simulates the outcome from SDK.Instance.type and passes defaultActionParam as the result
        // string.
        Debug.LogWarningFormat("call method=CallPay,param={0}", param);
        // The guard checks only successAction; a null failAction ignores a failure.
        if (sdkCallBack != null && sdkCallBack.successAction != null)
        {
            // Example: after SetDebug(SDK.Type.fail), a call with both delegates runs
            // failAction(defaultActionParam); in the default none mode neither delegate runs.
            if (SDK.Instance.type == SDK.Type.suc)
            {
                sdkCallBack.successAction(defaultActionParam);
            }
            else if (SDK.Instance.type == SDK.Type.fail && sdkCallBack.failAction != null)
            {
                sdkCallBack.failAction(defaultActionParam);
            }
        }
    }

    public void ExitApp()
    {
        Debug.LogWarning("call method=ExitApp");
        // Unity ignores Application.Quit in the editor, so there only the warning appears.
        Application.Quit();
    }

    public void Init(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        Debug.LogWarning("call method=Init");

        // A null successAction skips the whole block, so the fail delegate never runs then, even
        // in fail mode.
        if (sdkCallBack != null && sdkCallBack.successAction != null)
        {
            if (SDK.Instance.type == SDK.Type.suc)
            {
                sdkCallBack.successAction(defaultActionParam);
            }
            else if (SDK.Instance.type == SDK.Type.fail && sdkCallBack.failAction != null)
            {
                sdkCallBack.failAction(defaultActionParam);
            }
        }
    }

    public void Login(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        Debug.LogWarning("call method=Login");
        // Same simulated outcome as Init; only the logged method name differs.
        if (sdkCallBack != null && sdkCallBack.successAction != null)
        {
            if (SDK.Instance.type == SDK.Type.suc)
            {
                sdkCallBack.successAction(defaultActionParam);
            }
            else if (SDK.Instance.type == SDK.Type.fail && sdkCallBack.failAction != null)
            {
                sdkCallBack.failAction(defaultActionParam);
            }
        }
    }

    public void Logout(SdkCallBack sdkCallBack, string defaultActionParam)
    {
        Debug.LogWarning("call method=Logout");

        if (sdkCallBack != null && sdkCallBack.successAction != null)
        {
            if (SDK.Instance.type == SDK.Type.suc)
            {
                sdkCallBack.successAction(defaultActionParam);
            }
            else if (SDK.Instance.type == SDK.Type.fail && sdkCallBack.failAction != null)
            {
                sdkCallBack.failAction(defaultActionParam);
            }
        }
    }

    public void U3dToSdk(int cmd, object data, SdkCallBack sdkCallBack, string defaultActionParam)
    {
        // The data is logged through its ToString form and is not serialized; cmd and data play no
        // part in which delegate runs.
        Debug.LogWarningFormat("call method=U3dToSdk,cmd={0},data={1}", cmd, data);

        if (sdkCallBack != null && sdkCallBack.successAction != null)
        {
            if (SDK.Instance.type == SDK.Type.suc)
            {
                sdkCallBack.successAction(defaultActionParam);
            }
            else if (SDK.Instance.type == SDK.Type.fail && sdkCallBack.failAction != null)
            {
                sdkCallBack.failAction(defaultActionParam);
            }
        }
    }
}
