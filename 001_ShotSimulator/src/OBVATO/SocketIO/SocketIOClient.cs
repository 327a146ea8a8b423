/*
 * A MonoBehaviour base class that turns one WebSocket connection into a remote-call channel
 * between a server and a derived entity. connectServer opens the socket and routes its events:
 * opening runs loadEntity, closing or an error runs destroyEntity, and each text message is parsed
 * as a DataPack and dispatched by name to a public method declared on the subclass. call sends
 * messages the other way, and only while isValid is true. Arguments of the six base types travel
 * as plain JSON values. Any other argument travels as its own JSON text string and is decoded
 * again against the receiving parameter type.
 */
using System;
using System.Reflection;
using BestHTTP.WebSocket;
using Newtonsoft.Json;
using UnityEngine;

namespace OBVATO.SocketIO
{
    /// <summary>
    /// 客户端WebSocket代码，可继承和重写。
    /// </summary>
    public class SocketIOClient : MonoBehaviour
    {
        /// <summary>
        /// 实体数据包。
        /// </summary>
        private class DataPack
        {
            /// <summary>
            /// 数据类型：1-函数调用。
            /// </summary>
            public int type;

            /// <summary>
            /// 函数名称。
            /// </summary>
            public string func;

            /// <summary>
            /// 参数列表。
            /// </summary>
            public object[] args;
        }

        /// <summary>
        /// 工具库。
        /// </summary>
        private class Utility
        {
            /// <summary>
            /// 获取时间戳。
            /// </summary>
            public static long GetTimestamp()
            {
                TimeSpan time = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
                return (long)time.TotalMilliseconds;
            }

            /// <summary>
            /// 参数格式化。
            /// </summary>
            /// <param name="args"></param>
            public static object[] FormatArgs(object[] args)
            {
                // Returns a new array and leaves the caller's params array untouched. Example: (3,
                // someObject) becomes [3, "{...}"], so the object ends up as a string nested
                // inside the packet's JSON.
                object[] argsFormated = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    object arg = args[i];
                    if (!IsBaseType(arg.GetType()))
                    {
                        argsFormated[i] = JsonConvert.SerializeObject(arg);
                    }
                    else
                    {
                        argsFormated[i] = arg;
                    }
                }
                return argsFormated;
            }

            /// <summary>
            /// 参数类型强制转换。
            /// </summary>
            /// <param name="args">参数列表。</param>
            /// <param name="parameters">形参列表。</param>
            public static void FormatArgsType(object[] args, ParameterInfo[] parameters)
            {
                int index = 0;
                foreach (var param in parameters)
                {
                    Type type = param.ParameterType;
                    if (IsBaseType(type))
                    {
                        // JSON numbers arrive as long or double after deserialisation, so they are
                        // narrowed to the declared int or float here.
                        args[index] = Convert.ChangeType(args[index], type);
                    }
                    else
                    {
                        // The reverse of FormatArgs: a non-base parameter expects its argument to
                        // be a JSON string, which is parsed into the declared type.
                        args[index] = JsonConvert.DeserializeObject((string)args[index], type);
                    }
                    index++;
                }
            }

            /// <summary>
            /// 判断是否是基本类型。
            /// </summary>
            /// <param name="type">类型。</param>
            /// <returns>true：基本类型；false：其他类型。</returns>
            public static bool IsBaseType(Type type)
            {
                if (typeof(int).Equals(type))
                    return true;
                if (typeof(long).Equals(type))
                    return true;
                if (typeof(float).Equals(type))
                    return true;
                if (typeof(double).Equals(type))
                    return true;
                if (typeof(string).Equals(type))
                    return true;
                if (typeof(bool).Equals(type))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// websocket客户端。
        /// </summary>
        private WebSocket _ws;

        /// <summary>
        /// 连接的服务器uri。
        /// </summary>
        private string _uri;

        /// <summary>
        /// 当前连接是否有效：该值为false时，一切调用该实体都会无效。
        /// </summary>
        [NonSerialized] public bool isValid = false;

        /// <summary>
        /// 实体对象是否加载完成。
        /// </summary>
        [NonSerialized] public bool loaded = false;

        /// <summary>
        /// 释放资源。
        /// </summary>
        public virtual void OnDestroy()
        {
            // Unity's OnDestroy for the component only closes the socket; the lowercase onDestroy
            // is the entity callback that destroyEntity runs.
            if (_ws != null)
            {
                _ws.Close();
                _ws = null;
            }
        }

        /// <summary>
        /// 连接websocket服务器。
        /// </summary>
        public void connectServer(string uri)
        {
            _uri = uri;
            _ws = new WebSocket(new Uri(_uri));
            _ws.StartPingThread = true;
            // OnOpen adds a handler, while the other three events are assigned, which replaces any
            // earlier handler.
            _ws.OnOpen += (WebSocket webSocket) =>
            {
                loadEntity();
            };
            _ws.OnClosed = (WebSocket webSocket, UInt16 code, string message) =>
            {
                destroyEntity();
            };
            _ws.OnError = (WebSocket webSocket, Exception ex) =>
            {
                destroyEntity();
            };
            _ws.OnMessage = (WebSocket webSocket, string message) =>
            {
                // The JSON args come back as base values, or as JSON strings for non-base
                // arguments, which FormatArgsType then converts.
                DataPack dataPack = JsonConvert.DeserializeObject<DataPack>(message);
                invoke(dataPack);
            };
            _ws.Open();
        }

        /// <summary>
        /// 重新连接服务器。
        /// </summary>
        public void reconnectServer()
        {
            // The old socket is closed and dropped before a new one is created, so at most one
            // socket stays referenced by this component.
            if (_ws != null)
            {
                _ws.Close();
                _ws = null;
            }
            // Without an earlier connectServer call there is no address, and the method does
            // nothing.
            if (_uri != null)
            {
                connectServer(_uri);
            }
        }

        /// <summary>
        /// 实体对象资源加载完毕时的回调函数。
        /// </summary>
        public virtual void onLoad()
        { }

        /// <summary>
        /// 实体对象重连时的回调函数。
        /// </summary>
        public virtual void onReload()
        { }

        /// <summary>
        /// 释放实体对象时的回调函数。
        /// </summary>
        public virtual void onDestroy()
        { }

        /// <summary>
        /// 尝试释放一个无效实体时的回调函数。
        /// </summary>
        public virtual void onMiss()
        { }

        /// <summary>
        /// 调用服务端函数。
        /// </summary>
        public void call(string func, params object[] args)
        {
            // Calls made before the socket opens or after it closes are dropped silently; nothing
            // is queued.
            if (!isValid)
            {
                return;
            }
            DataPack dataPack = new DataPack();
            dataPack.type = 1;
            dataPack.func = func;
            dataPack.args = Utility.FormatArgs(args);
            _ws.Send(JsonConvert.SerializeObject(dataPack));
        }

        /// <summary>
        /// 反射函数调用实体函数。
        /// </summary>
        private void invoke(DataPack dataPack)
        {
            if (dataPack.type == 1)
            {
                // Static methods can also match, and Invoke ignores the instance argument for
                // them.
                MethodInfo method = GetType().GetMethod(dataPack.func, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (method == null || !IsEntityMethod(method))
                {
                    return;
                }
                Utility.FormatArgsType(dataPack.args, method.GetParameters());
                // FormatArgsType has already converted the args in place to the matched method's
                // parameter types.
                method.Invoke(this, dataPack.args);
            }
        }

        /// <summary>
        /// 判断函数是否由派生的实体类声明。
        /// </summary>
        private static bool IsEntityMethod(MethodInfo method)
        {
            // GetBaseDefinition maps an override back to its first declaration. Overrides of
            // onLoad and the other hooks therefore resolve to SocketIOClient and are rejected, and
            // MonoBehaviour members fail the IsAssignableFrom test. Only methods first declared in
            // a subclass can be called remotely.
            Type declaringType = method.GetBaseDefinition().DeclaringType;
            return declaringType != null
                && declaringType != typeof(SocketIOClient)
                && typeof(SocketIOClient).IsAssignableFrom(declaringType);
        }

        /// <summary>
        /// 实体对象资源加载完毕。
        /// </summary>
        public void loadEntity()
        {
            // Set before the hooks run, so a hook can already use call.
            isValid = true;

            try
            {
                if (loaded)
                {
                    onReload();
                }
                else
                {
                    onLoad();
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the connection stays valid.
                Debug.LogError(e.Message);
            }

            // Set after the hook even if it threw, so the next open still counts as a reload.
            loaded = true;
        }

        /// <summary>
        /// 销毁实体对象。
        /// </summary>
        private void destroyEntity()
        {
            try
            {
                // If a second close or error follows the first, it finds isValid false and runs
                // onMiss, so onDestroy runs once per opened session.
                if (isValid)
                {
                    isValid = false;
                    onDestroy();
                }
                else
                {
                    onMiss();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }
}
