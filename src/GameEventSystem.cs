using System;
using System.Collections.Generic;

/// <summary>
/// 游戏事件系统
/// </summary>
public class GameEventSystem : Singleton<GameEventSystem> {
    // 监听器列表
    Dictionary<int, List<Action<GameEvent>>> listenerMap = new Dictionary<int, List<Action<GameEvent>>>();

    /// <summary>
    /// 添加监听事件
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听方法</param>
    public void AddEventListener(GameEventType type, Action<GameEvent> listener) {
        // Both enum types share one int key space, so a GameEventType and a SystemEventType with
        // equal values reach the same listeners.
        _AddEventListener((int)type, listener);
    }

    /// <summary>
    /// 添加监听事件
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听方法</param>
    public void AddEventListener(SystemEventType type, Action<GameEvent> listener) {
        _AddEventListener((int)type, listener);
    }

    /// <summary>
    /// 添加监听事件
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听方法</param>
    private void _AddEventListener(int type, Action<GameEvent> listener) {
        // A list for a type is created on first subscription and is never removed, even once it is
        // empty.
        if (!listenerMap.ContainsKey(type)) {
            listenerMap.Add(type, new List<Action<GameEvent>>());
        }

        // 避免重复加入多次
        if (listenerMap[type].Contains(listener)) {
            // Removing before adding keeps one entry per listener and moves it to the end of the
            // dispatch order.
            listenerMap[type].Remove(listener);
        }

        listenerMap[type].Add(listener);
    }

    /// <summary>
    /// 移除监听事件
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听方法</param>
    public void RemoveEventListener(GameEventType type, Action<GameEvent> listener) {
        _RemoveEventListener((int)type, listener);
    }

    /// <summary>
    /// 移除监听事件
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听方法</param>
    public void RemoveEventListener(SystemEventType type, Action<GameEvent> listener) {
        _RemoveEventListener((int)type, listener);
    }

    /// <summary>
    /// 移除监听事件
    /// </summary>
    /// <param name="type">监听类型</param>
    /// <param name="listener">监听方法</param>
    private void _RemoveEventListener(int type, Action<GameEvent> listener) {
        if (listenerMap.ContainsKey(type) && listenerMap[type].Contains(listener)) {
            listenerMap[type].Remove(listener);
        }
    }

    /// <summary>
    /// 发送事件
    /// </summary>
    /// <param name="type">事件类型</param>
    public void DispatchEvent(SystemEventType type) {
        DispatchEvent(new GameEvent(type));
    }

    /// <summary>
    /// 发送事件
    /// </summary>
    /// <param name="type">事件类型</param>
    public void DispatchEvent(GameEventType type) {
        DispatchEvent(new GameEvent(type));
    }

    /// <summary>
    /// 发送事件
    /// </summary>
    /// <param name="evt">事件数据</param>
    public void DispatchEvent(GameEvent evt) {
        // Events with no registered listeners are ignored.
        if (listenerMap.ContainsKey(evt.type)) {
            // Count is read again on every pass, so a listener added during dispatch is also
            // called. When the entry at i is no longer the listener just called, one at or before
            // it was removed, so i is taken again and the next listener is not skipped.
            for (int i = 0; i < listenerMap[evt.type].Count; i++) {
                Action<GameEvent> listener = listenerMap[evt.type][i];
                listener.Invoke(evt);
                if (i >= listenerMap[evt.type].Count || listenerMap[evt.type][i] != listener) i--;
            }
        }
    }
}
