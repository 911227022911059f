/*
 * Provides a lazily built Updater whose proxy drains actions on the main thread each frame. After
 * the proxy is destroyed, Instance builds a new Updater with a new empty queue, so actions left in
 * the old queue never run.
 */
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 全局更新器：proxy 是一个切场景也不销毁的物体上的组件，给 GameUtil 跑协程；
/// actions 是线程安全队列，其他线程塞进来的动作在主线程每帧 Update 时依次执行。
/// 第一次访问 Instance 时自动创建；物体被销毁后再次访问会重新创建。
/// </summary>
public class Updater
{
    static Updater instance;

    public static Updater Instance
    {
        get
        {
            if (instance == null || instance.proxy == null)
            {
                instance = new Updater();
            }
            return instance;
        }
    }

    public UpdaterProxy proxy;

    public ConcurrentQueue<UnityAction> actions = new ConcurrentQueue<UnityAction>();

    Updater()
    {
        var go = new GameObject("Updater");
        Object.DontDestroyOnLoad(go);
        proxy = go.AddComponent<UpdaterProxy>();
        proxy.updater = this;
    }
}

/// <summary>
/// Updater 在场景里的代理，负责协程和主线程队列
/// </summary>
public class UpdaterProxy : MonoBehaviour
{
    public Updater updater;

    void Update()
    {
        UnityAction action;
        // Drains until the queue is empty, so actions queued meanwhile run this frame. An
        // exception from one action ends this frame's loop, and the remaining actions run next
        // frame.
        while (updater.actions.TryDequeue(out action))
        {
            action();
        }
    }
}
