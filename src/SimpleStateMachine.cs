/*
 * Maps each state key to its callbacks in states. ChangeState runs the old state's onExit and then
 * the new state's onEnter. Update runs onUpdate of whatever curState holds at that call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 简单状态机：每个状态可登记进入、退出、每帧更新三个回调（都可以为 null）。
/// ChangeState 即使目标就是当前状态也会先退出再重新进入，用来重播进入动作；
/// 没登记过的状态也可以进入，只是没有任何回调；同一状态重复登记时以最后一次为准。
/// </summary>
public class SimpleStateMachine<T>
{
    class State
    {
        public Action onEnter;
        public Action onExit;
        public Action onUpdate;
    }

    Dictionary<T, State> states = new Dictionary<T, State>();

    /// <summary>
    /// 第一次 ChangeState 之前是 default(T)，此时 Update 不执行任何回调
    /// </summary>
    public T curState;

    /// <summary>
    /// Stays false until the first ChangeState, so that call skips onExit even if default(T) is a
    /// registered state.
    /// </summary>
    bool entered;

    public void Register(T state, Action onEnter, Action onExit = null, Action onUpdate = null)
    {
        states[state] = new State { onEnter = onEnter, onExit = onExit, onUpdate = onUpdate };
    }

    public void ChangeState(T state)
    {
        State s;
        if (entered && states.TryGetValue(curState, out s) && s.onExit != null)
        {
            s.onExit();
        }
        // 先记下新状态再调进入回调，这样进入回调里再次 ChangeState 也能正确退出这个状态
        curState = state;
        entered = true;
        if (states.TryGetValue(state, out s) && s.onEnter != null)
        {
            s.onEnter();
        }
    }

    /// <summary>
    /// 每帧由持有者调用，执行当前状态的更新回调
    /// </summary>
    public void Update()
    {
        State s;
        // If onUpdate changes state, the new state's onUpdate first runs on the next Update call.
        if (entered && states.TryGetValue(curState, out s) && s.onUpdate != null)
        {
            s.onUpdate();
        }
    }
}
