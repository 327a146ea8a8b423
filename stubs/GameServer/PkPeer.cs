// Stand-in for the game's servers: the PK room WebSocket. A frame is {type: 1, func, args}. The
// client enters with RequestEnterRoom(roomKey); once two players are in, each gets
// OnRoomReadyComplete(its seat), and UploadPKGameData(key, data) reaches the other player as
// OnReceivePKGameData(key, data). When one player leaves, the room closes for the other.
using System.Text.Json.Nodes;

namespace GameServer;

sealed class PkPeer : Peer
{
    static readonly Dictionary<string, List<PkPeer>> Rooms = new Dictionary<string, List<PkPeer>>();

    // The user id from the URL the business server handed out; 0 for a room it did not make.
    readonly int uid;
    string? roomKey;

    public PkPeer(int uid)
    {
        this.uid = uid;
    }

    static JsonObject Call(string func, params object?[] args) => new JsonObject { ["type"] = 1, ["func"] = func, ["args"] = Args(args) };

    protected override void Handle(JsonObject frame)
    {
        JsonArray a = frame["args"] as JsonArray ?? new JsonArray();
        string func = Str(frame["func"]);
        if (func == "RequestEnterRoom" && roomKey == null)
        {
            roomKey = Str(a[0]);
            List<PkPeer> peers = Rooms.TryGetValue(roomKey, out List<PkPeer>? list) ? list : Rooms[roomKey] = new List<PkPeer>();
            peers.Add(this);
            Console.WriteLine($"[pk] {uid} entered room {roomKey} ({peers.Count})");
            if (peers.Count == 2)
            {
                foreach (PkPeer p in peers)
                {
                    p.Send(Call("OnRoomReadyComplete", p.Seat(peers)));
                }
            }
        }
        else if (func == "UploadPKGameData" && roomKey != null)
        {
            foreach (PkPeer p in Rooms[roomKey].Where(p => p != this))
            {
                p.Send(Call("OnReceivePKGameData", a[0]?.DeepClone(), a[1]?.DeepClone()));
            }
        }
    }

    // The seat the match gave this player, or the order of entering for a room with no match.
    int Seat(List<PkPeer> peers)
    {
        if (Store.PkRooms.TryGetValue(roomKey!, out PkRoom? room))
        {
            for (int i = 0; i < room.Players.Count; i++)
            {
                if (BusinessPeer.PlayerId(room, i) == uid)
                {
                    return i;
                }
            }
        }
        return peers.IndexOf(this);
    }

    protected override void Leave()
    {
        if (roomKey == null || !Rooms.TryGetValue(roomKey, out List<PkPeer>? peers))
        {
            return;
        }
        peers.Remove(this);
        peers.ForEach(p => p.Close());
        if (peers.Count == 0)
        {
            Rooms.Remove(roomKey);
            Store.PkRooms.Remove(roomKey);
        }
    }
}
