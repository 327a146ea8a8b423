using System;
using BestHTTP.WebSocket;
using Newtonsoft.Json;
using UnityEngine;

namespace JCEngineCore
{
    /// <summary>
    /// One WebSocket connection of an entity. Opening runs the entity's onLoad (first time) or
    /// onReload; a close or error runs onDestroy once per open connection, otherwise onMiss.
    /// </summary>
    public class WebSocketServer
    {
        private readonly JCEntity entity;
        private Channel channel;
        private bool ended;

        public WebSocketServer(string url, JCEntity entity)
        {
            this.entity = entity;
            WebSocket webSocket = new WebSocket(new Uri(url));
            webSocket.StartPingThread = true;
            webSocket.OnOpen += OnOpen;
            webSocket.OnMessage += OnMessage;
            webSocket.OnClosed += (ws, code, message) => DestroyEntity();
            webSocket.OnError += (ws, ex) =>
            {
                Debug.LogError(ex.Message);
                DestroyEntity();
            };
            webSocket.Open();
        }

        private void OnOpen(WebSocket webSocket)
        {
            channel = new Channel(webSocket);
            entity.channel = channel;
            entity.isValid = true;
            try
            {
                if (entity.loaded)
                {
                    entity.onReload();
                }
                else
                {
                    entity.onLoad();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            entity.loaded = true;
        }

        private void OnMessage(WebSocket webSocket, string message)
        {
            Data data = JsonConvert.DeserializeObject<Data>(message);
            if (data.type == (int)DataType.FUNCTION)
            {
                CallbackHandler.handleCallback(data);
            }
            else
            {
                entity.invoke(data);
            }
        }

        private void DestroyEntity()
        {
            // A connection ends once, even when both an error and a close report it; and a
            // connection the entity has already replaced no longer speaks for it.
            if (ended || (channel != null && entity.channel != channel))
            {
                return;
            }
            ended = true;
            try
            {
                if (entity.isValid)
                {
                    entity.isValid = false;
                    entity.onDestroy();
                }
                else
                {
                    entity.onMiss();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }
}
