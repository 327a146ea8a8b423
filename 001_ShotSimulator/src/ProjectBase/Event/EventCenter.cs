/*
 * Routes string-keyed events to registered handlers, each registration carrying a count of calls
 * it has left. EventCenter maps each key to an EventHandlerItem, and every method can be pointed
 * at a caller-supplied dictionary instead of its own. An item keeps one combined delegate for
 * invoking plus EventInfo entries that hold the counts. Triggering calls the delegate and then
 * counts down, dropping registrations that reach zero.
 */
using System;
using System.Collections.Generic;

namespace ProjectBase.Event
{
    public class EventCenter : BaseManager<EventCenter>
    {
        private Dictionary<string, EventHandlerItem> eventsDic = new Dictionary<string, EventHandlerItem>();
        /// <summary>
        /// Sentinel meaning unlimited: entries holding exactly this value are never counted down.
        /// </summary>
        public const int Infinity = 999999;
        /// <summary>
        /// 用key注册事件
        /// </summary>
        /// <param name="key">事件的key</param>
        /// <param name="handler">响应函数</param>
        /// <param name="time">响应次数</param>
        /// <param name="dic">要注册到的字典中</param>
        public void RegisterEvent(string key, EventHandler handler, int time = Infinity, Dictionary<string, EventHandlerItem> dic = null)
        {
            // A null dic targets the center's own dictionary; the same rule holds in every method
            // below.
            if (dic == null)
                dic = eventsDic;

            EventHandlerItem item;
            //字典中有这个key
            if (dic.TryGetValue(key, out item))
            {
                // The same handler may be registered more than once; each registration gets its
                // own entry and its own call in the delegate.
                item.AddEventHandler(handler, time);
            }
            else
            {
                EventHandlerItem newItem = new EventHandlerItem(key, handler, time);
                dic.Add(key, newItem);
            }
        }


        public void UnregisterEvent(string key, EventHandler handler, Dictionary<string, EventHandlerItem> dic = null)
        {
            if (dic == null)
                dic = eventsDic;

            EventHandlerItem item;
            //字典中有这个key
            if (dic.TryGetValue(key, out item))
            {
                item.RemoveEventHandler(handler);
            }
        }


        public void RunEvent(string key, BaseEventData eventData = null, Dictionary<string,EventHandlerItem> dic=null)
        {
            if (dic == null)
                dic = eventsDic;

            EventHandlerItem item;
            // An unknown key is ignored and no handler runs.
            if(dic.TryGetValue(key,out item))
            {
                item.EventHandlerTrigger(eventData);
            }
        }

        /// <summary>
        /// 移除事件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dic"></param>
        public void DeleteEventByKey(string key, Dictionary<string, EventHandlerItem> dic = null)
        {
            if (dic == null)
                dic = eventsDic;
            // Drops the whole item for the key, with all its handlers and counts; an absent key is
            // ignored.
            dic.Remove(key);
        }

        public void Reset(Dictionary<string, EventHandlerItem> dic = null)
        {
            if (dic == null)
                dic = eventsDic;
            dic.Clear();
        }
    }

    public class EventHandlerItem
    {
        public string eventKey;
        public EventHandler action;

        public List<EventInfo> eventInfos = new List<EventInfo>();
        public EventHandlerItem(string key, EventHandler handler, int time)
        {
            eventKey = key;
            eventInfos.Add(new EventInfo(handler, time));
            action += handler;
        }

        public void AddEventHandler(EventHandler handler,int time)
        {
            eventInfos.Add(new EventInfo(handler, time));
            action += handler;
        }

        public void EventHandlerTrigger(BaseEventData eventData)
        {
            // Every handler runs before any count changes, so a handler on its last call still
            // runs on this trigger.
            action?.Invoke(eventData);
            // Walks backwards so that a removal does not skip the next entry. Example: a
            // registration with time 2 runs and drops to 1; on the next trigger it runs, drops to
            // 0, and is removed along with one copy of its delegate. A time of 0 or less still
            // runs once before removal.
            for (var index = eventInfos.Count - 1; index >= 0; index--)
            {
                if (eventInfos[index].time != EventCenter.Infinity)
                {

                    eventInfos[index].time--;
                    //次数用完，移除事件
                    if (eventInfos[index].time <= 0)
                    {
                        action -= eventInfos[index].action;
                        eventInfos.Remove(eventInfos[index]);
                    }
                }
            }
        }

        public void RemoveEventHandler(EventHandler handler)
        {
            // Removes every entry for this handler and one delegate copy per entry, so duplicate
            // registrations all go.
            for (var index = eventInfos.Count - 1; index >= 0; index--)
            {
                if (eventInfos[index].action == handler)
                {
                    eventInfos.Remove(eventInfos[index]);
                    action -= handler;
                }
            }
        }
    }

    public class EventInfo
    {
        public int time;
        public EventHandler action;
        public EventInfo(EventHandler handler,int time)
        {
            action = handler;
            this.time = time;
        }
    }
}
