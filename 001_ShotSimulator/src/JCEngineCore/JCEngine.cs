/*
 * Provides a WebSocket client entry point and a registry of one-shot reply callbacks keyed by
 * numeric string ids. JCEngine builds WebSocketServer objects for a URL and keeps the URL passed
 * to boot so that reboot can reuse it. CallbackHandler gives each delegate an id. When a Data
 * message arrives, handleCallback finds the delegate by uuid, uses Utility to convert the
 * JSON-decoded args to the delegate's parameter types, and invokes it by reflection. A registered
 * callback expires ten seconds after registration, but expired entries are only purged inside a
 * later handleCallback call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BestHTTP.WebSocket;
using VelnoVel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace JCEngineCore
{
    // websocket 客户端
    public class JCEngine
    {
        /// <summary>
        /// Only boot writes this field, so reboot reconnects to the URL from the last boot call;
        /// bootNew leaves it unchanged.
        /// </summary>
        private static string url;

        /**
        * 启动WebSocket服务器
        */
        public static void boot(string url, JCEntity entity)
        {
            JCEngine.url = url;
            new WebSocketServer(url, entity);
        }

        /**
         * 客户端重连 WebSocket服务器
         */
        public static void reboot(JCEntity entity)
        {
            // If boot was never called, url is still null here.
            new WebSocketServer(url, entity);
        }

        /**
        * 启动WebSocket服务器
        */
        public static void bootNew(string url, JCEntity entity)
        {
            new WebSocketServer(url, entity);
        }
    }

    // 包装了一下webSocket对象
    public class Channel
    {
        private WebSocket webSocket;

        public Channel(WebSocket webSocket)
        {
            this.webSocket = webSocket;
        }

        public void writeAndFlush(string text)
        {
            webSocket.Send(text);
        }

        public void close()
        {
            webSocket.Close();
        }
    }

    // 客户端回调处理中心
    class CallbackHandler
    {
        /// <summary>
        /// Shared by every caller, so ids increase across the whole process as "1", "2", "3" and so
        /// on.
        /// </summary>
        static int nextID = 0;
        static Dictionary<string, CallbackInfo> mapper = new Dictionary<string, CallbackInfo>();

        // 生成一个id
        private static string uuid()
        {
            nextID++;
            return nextID.ToString();
        }

        // 添加一个回调映射对象
        public static string addCallback(System.Delegate callback)
        {
            // The id is taken even when callback is null; in that case nothing is stored, so a
            // reply carrying this id is ignored.
            string id = uuid();
            if (callback != null)
            {
                CallbackInfo tmpCallback = new CallbackInfo();
                tmpCallback.callback = callback;
                // Ten thousand milliseconds, so a callback registered at timestamp 1000 expires at
                // 11000.
                tmpCallback.deadTime = Utility.GetTimestamp() + 10000;
                mapper.Add(id, tmpCallback);
            }
            return id;
        }

        //处理回调
        public static void handleCallback(Data data)
        {
            CallbackInfo info;

            // The expiry sweep runs only when more than ten callbacks are pending. With ten or
            // fewer, a stale callback still fires if its reply arrives. Example: with eleven
            // entries and now = 12000, an entry whose deadTime is 11000 is dropped before the
            // lookup.
            if (mapper.Count > 10)
            {
                long now = Utility.GetTimestamp();
                // Keys are collected first and removed afterwards, because removing entries from a
                // Dictionary while enumerating it throws.
                LinkedList<string> delList = new LinkedList<string>();
                foreach (KeyValuePair<string, CallbackInfo> kv in mapper)
                {
                    if (now >= kv.Value.deadTime)
                    {
                        delList.AddLast(kv.Key);
                    }
                }
                foreach (var k in delList)
                {
                    mapper.Remove(k);
                }
            }
            mapper.TryGetValue(data.uuid, out info);
            if (info != null)
            {
                // The entry is removed before the invoke, so each callback runs at most once even
                // if the invoke throws.
                mapper.Remove(data.uuid);
                object target = info.callback.Target;
                MethodInfo m = info.callback.Method;
                // Rewrites data.args in place so each element matches the parameter at the same
                // position before reflection calls the method.
                Utility.FormatArgsType(data.args, m.GetParameters());
                m.Invoke(target, data.args);
            }
        }
    }

    //工具
    class Utility
    {
        /**
         * 获取时间戳
         */
        public static long GetTimestamp()
        {
            // Milliseconds since the Unix epoch in UTC; this is the unit that deadTime uses.
            TimeSpan time = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
            return (long)time.TotalMilliseconds;
        }

        /**
         * 转换参数类型
         */
        public static void FormatArgsType(object[] args, ParameterInfo[] parameters)
        {
            int index = 0;
            foreach (var param in parameters)
            {
                Type type = param.ParameterType;
                if (IsBaseType(type))
                {
                    // A JSON number decoded as long becomes an int here when the parameter is int,
                    // for example 5L to 5.
                    args[index] = Convert.ChangeType(args[index], type);
                }
                else if (args[index] != null && args[index].GetType().IsSubclassOf(typeof(JContainer)))
                {
                    // JObject and JArray values are turned into the parameter's class; any other
                    // value is passed through unchanged.
                    args[index] = ((JContainer)args[index]).ToObject(type);
                }
                index++;
            }
        }

        /**
         * 是否是基本类型
         */
        public static bool IsBaseType(Type type)
        {
            if (typeof(int).Equals(type))
                return true;
            else if (typeof(long).Equals(type))
                return true;
            else if (typeof(float).Equals(type))
                return true;
            else if (typeof(double).Equals(type))
                return true;
            else if (typeof(string).Equals(type))
                return true;
            else if (typeof(bool).Equals(type))
                return true;
            // Types not matched exactly, such as short, decimal or nullable types, return false.
            return false;
        }
    }

    // 回调方法和超时时间
    class CallbackInfo
    {
        public System.Delegate callback;
        public long deadTime;
    }

    //客户端请求数据
    class Data
    {
        /// <summary>
        /// Matches the id that addCallback returned for the request this message answers.
        /// </summary>
        public string uuid;
        public int type;
        public string func;
        public object[] args;
    }
}
