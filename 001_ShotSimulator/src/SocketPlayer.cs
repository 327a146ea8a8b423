/*
 * A Socket.IO client for one online PK match. A fresh GameObject connects to the configured PK
 * server in Start, asks to enter a room once the connection loads, and passes server messages to
 * the two public callbacks. If the connection ends before isGameOver is set, the player sees a tip
 * and is sent back to Home. In test mode, OnlinePKTest.isOpen, the room key is fixed and the
 * room-ready handler fills in two local player entries.
 */
using System.Collections.Generic;
using OBVATO.SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SocketPlayer : SocketIOClient
{
    public static SocketPlayer ins;
    public System.Action onRoomReadyComplete;
    public System.Action<string, string> onReceivePKGameData;

    [System.NonSerialized]
    public bool isGameOver = false;

    /// <summary>
    /// Callers create it through this method; Awake then sets ins and Start connects.
    /// </summary>
    public static SocketPlayer NewInstance()
    {
        return new GameObject("SocketPlayer").AddComponent<SocketPlayer>();
    }


    void Awake()
    {
        ins = this;
    }

    public override void OnDestroy()
    {
        // The guard keeps an older instance, destroyed after a newer one has registered, from
        // clearing the newer reference.
        if (ins == this)
        {
            ins = null;
        }
        base.OnDestroy();
    }

    void Start()
    {
        connectServer(CommonConfig.gamePKServerWsURL);
    }


    // CALL BACK /////////

    public override void onLoad()
    {
        Debug.Log("onLoad");
        RequestEnterRoom();
    }

    public override void onReload()
    {
        Debug.Log("onReload");
    }

    public override void onDestroy()
    {
        Debug.Log("onDestroy");
        // Test mode skips the tip and the scene change.
        if (OnlinePKTest.isOpen)
        {
            return;
        }
        // A normal end sets isGameOver first, so only an early drop shows the tip and loads Home.
        if (!isGameOver)
        {
            PopupMgr.ins.ShowBGTip(TextAutoLanguage2.GetTextByCNKey("某方退出或掉线，联机游戏终止！"));
            SceneManager.LoadScene("Home");
        }
    }

    public override void onMiss()
    {
        Debug.Log("onMiss");
    }



    // REQ /////////
    public void RequestEnterRoom()
    {
        // The server receives the fixed test key or the matched room key from GlobalData.
        call("RequestEnterRoom", OnlinePKTest.isOpen ? "test" : GlobalData.roomKey);
    }

    // RES /////////
    public void OnRoomReadyComplete(int playerIndexInRoom)
    {
        Debug.Log("OnRoomReadyComplete, playerIndexInRoom: " + playerIndexInRoom);

        if (OnlinePKTest.isOpen)
        {
            GlobalData.matchPlayerInfos = new List<MatchPlayerInfo>();
            MatchPlayerInfo info1 = new MatchPlayerInfo();
            info1.nickname = "玩家1";
            info1.avatarID = 10;
            GlobalData.matchPlayerInfos.Add(info1);

            MatchPlayerInfo info2 = new MatchPlayerInfo();
            info2.nickname = "玩家2";
            info2.avatarID = 20;
            GlobalData.matchPlayerInfos.Add(info2);
            GlobalData.playerIndexInRoom = playerIndexInRoom;
        }

        onRoomReadyComplete?.Invoke();
    }

    public void UploadPKGameData(string key, object data)
    {
        // Data is dropped without error while isValid is false.
        if (!isValid)
        {
            return;
        }
        call("UploadPKGameData", key, data);
    }

    // RES /////////
    public void OnReceivePKGameData(string key, string data)
    {
        onReceivePKGameData?.Invoke(key, data);
    }

}
