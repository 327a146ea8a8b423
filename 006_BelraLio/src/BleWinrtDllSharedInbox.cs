using System;
using UnityEngine;

namespace BelraLio
{
    /// <summary>
    /// Editor / Standalone：全专案共用的 <see cref="BleApi.BLEData"/> 消费路径。
    ///
    /// **一次 <c>Update</c> 抽干整队**
    ///     <c>BleApi.PollData(…, peek=false)</c> 持续取到 false（队列空）
    ///        → 期间每取一笔就复制一份并触发一次 <see cref="PacketReceived"/>
    ///
    /// 是否处理某次收到的包由订阅者自己在回调里依据设备 id 决定。
    /// </summary>
    public static class BleWinrtDllSharedInbox
    {
        /// <summary>
        /// 开启后，本帧拉出至少一笔时打印本帧一共拉出几笔。
        /// </summary>
        public static bool VerboseLogPollDispatch = false;
        /// <summary>与 <see cref="VerboseLogPollDispatch"/> 同时开启时，每笔出队都打日志。</summary>
        public static bool LogEachPacket = false;

        public static event Action<string, byte[]> PacketReceived;

        static int _lastUnityFrame = -1;

        /// <summary>
        /// 每个 Unity 帧最多执行一次；没有订阅者时不取队列。
        /// 抽乾整队 PollData(peek=false) 直到返回 false 表示队列空；每笔立刻 dispatch。
        /// </summary>
        public static void PumpOncePerUnityFrame()
        {
            // Guards on Unity's frame counter, so several callers in one frame pump the queue only
            // once; later calls in the same frame return at once.
            int fr = Time.frameCount;
            if (_lastUnityFrame == fr)
                return;

            // With no subscribers the queue is left untouched, and the frame is not marked, so a
            // subscriber added later this frame still gets a pump.
            if (PacketReceived == null)
                return;

            _lastUnityFrame = fr;
            BleApi.BLEData br;
            int pulled = 0;

            while (BleApi.PollData(out br, false))
            {
                pulled++;
                // Copies exactly size bytes; subscribers get their own array, independent of the
                // native buffer.
                var copy = new byte[(int)br.size];
                Buffer.BlockCopy(br.buf, 0, copy, 0, (int)br.size);

                if (VerboseLogPollDispatch && LogEachPacket)
                {
                    Debug.Log("[BleWinrtDllSharedInbox] pkt deviceId=" + br.deviceId + " len=" + br.size);
                }

                // Re-checks for null because a subscriber may unsubscribe during an earlier
                // callback in this loop.
                PacketReceived?.Invoke(br.deviceId, copy);
            }

            if (VerboseLogPollDispatch && pulled > 0)
            {
                Debug.Log("[BleWinrtDllSharedInbox] frame=" + fr + " drainedPackets=" + pulled);
            }
        }
    }
}
