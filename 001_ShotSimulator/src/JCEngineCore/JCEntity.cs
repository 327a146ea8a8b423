using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

namespace JCEngineCore
{
    /// <summary>
    /// Client side of one business-server session. Calls go out with the uuid of their callback;
    /// incoming calls name either a method of the entity ("onAuthRes") or of a component
    /// ("UserComp.onResumeCalibrateRecord").
    /// </summary>
    public abstract class JCEntity
    {
        /// <summary>
        /// Set by WebSocketServer when the connection opens.
        /// </summary>
        public Channel channel;

        /// <summary>
        /// The objects the server calls by name, keyed by that name.
        /// </summary>
        public Dictionary<string, object> components = new Dictionary<string, object>();

        /// <summary>
        /// True while the connection is open; calls made while it is false are dropped.
        /// </summary>
        public bool isValid = false;

        /// <summary>
        /// True after the first open, so later opens run onReload instead of onLoad.
        /// </summary>
        public bool loaded = false;

        public abstract void onLoad();

        public abstract void onReload();

        public abstract void onDestroy();

        /// <summary>
        /// A close or error came while the entity held no open connection.
        /// </summary>
        public abstract void onMiss();

        public void call(string func, params object[] args)
        {
            call(func, args, null);
        }

        /// <summary>
        /// Calls func on the server; its reply, if any, runs callback with the reply's arguments.
        /// </summary>
        public void call(string func, object[] args, Delegate callback)
        {
            if (!isValid)
            {
                return;
            }
            Data data = new Data();
            data.uuid = CallbackHandler.addCallback(callback);
            data.type = (int)DataType.METHOD;
            data.func = func;
            data.args = args ?? new object[0];
            channel.writeAndFlush(JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Runs a call from the server. Unknown targets are ignored, and so are the members that
        /// JCEntity itself declares, so a message cannot trigger call or the life-cycle hooks.
        /// </summary>
        internal void invoke(Data data)
        {
            object target = this;
            string methodName = data.func;
            int dot = methodName.IndexOf('.');
            if (dot >= 0)
            {
                components.TryGetValue(methodName.Substring(0, dot), out target);
                methodName = methodName.Substring(dot + 1);
            }
            if (target == null)
            {
                return;
            }
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
            {
                return;
            }
            Type declaringType = method.GetBaseDefinition().DeclaringType;
            if (declaringType == typeof(object) || declaringType == typeof(JCEntity))
            {
                return;
            }
            object[] args = data.args ?? new object[0];
            Utility.FormatArgsType(args, method.GetParameters());
            method.Invoke(target, args);
        }
    }
}
