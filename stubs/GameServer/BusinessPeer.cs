// Stand-in for the game's servers: the business WebSocket, JCEngine RPC. A frame is
// {uuid, type, func, args}: the client calls with type 2 (METHOD); a reply is type 1 (FUNCTION)
// with the call's uuid and the callback's arguments; a push is type 2 naming an entity method
// ("onAuthRes") or a component method ("PKComp.onGamePKMatchSuccess").
using System.Text.Json.Nodes;

namespace GameServer;

sealed class BusinessPeer : Peer
{
    // ws://host/base of this server as the client reached it, for the PK room URLs.
    readonly string wsBase;
    User? user;

    public BusinessPeer(string wsBase)
    {
        this.wsBase = wsBase;
    }

    public void Push(string func, params object?[] args) =>
        Send(new JsonObject { ["uuid"] = "", ["type"] = 2, ["func"] = func, ["args"] = Args(args) });

    protected override void Handle(JsonObject frame)
    {
        string func = Str(frame["func"]);
        JsonArray a = frame["args"] as JsonArray ?? new JsonArray();
        void Reply(params object?[] args) =>
            Send(new JsonObject { ["uuid"] = Str(frame["uuid"]), ["type"] = 1, ["func"] = func, ["args"] = Args(args) });

        Console.WriteLine($"[business] {user?.Id.ToString() ?? "-"} {func}");
        if (func == "authToken2")
        {
            // The scene the session resumed in only shows in the log.
            Leave();
            user = Store.ByToken(Str(a[0]));
            Console.WriteLine($"[business] token of {user?.Id.ToString() ?? "nobody"}, scene {Str(a[1])}");
            if (user != null)
            {
                Store.Online[user.Id] = this;
            }
            Push("onAuthRes", user != null);
            if (user != null && user.Requests.Count > 0)
            {
                Push("onHasFriendTip");
            }
            return;
        }
        User? me = user;
        if (me == null)
        {
            // Calls before a successful authToken2 get no service.
            return;
        }
        DateTime season = Store.Season;
        switch (func)
        {
            case "userComp.getUserInfo":
                Reply(me.Info.DeepClone());
                break;
            case "userComp.saveUserInfo":
                if (a[0] is JsonObject info)
                {
                    me.Info = (JsonObject)info.DeepClone();
                    me.Info["id"] = me.Id;
                }
                break;
            case "userComp.saveMac":
                // The legacy device path: the mac is bound; the server holds no separate gyr/mag
                // records, so the reply carries none.
                me.Info["mac"] = Str(a[0]);
                Reply(new JsonObject());
                break;
            case "userComp.saveMac2":
                me.Info["mac"] = Str(a[0]);
                if (Store.Calibrate.TryGetValue(Str(a[0]), out string? record))
                {
                    Push("UserComp.onResumeCalibrateRecord", record);
                }
                break;
            case "userComp.saveCalibrateRecord2":
                Store.Calibrate[Str(a[2])] = Str(a[1]);
                break;
            case "userComp.deleteAccount":
                Store.Delete(me);
                Leave();
                user = null;
                Reply(true);
                break;
            case "friendComp.getMyFriends":
                Reply(Briefs(me.Friends, "friendID"));
                break;
            case "friendComp.deleteMyFriend":
                Store.Users.GetValueOrDefault(Int(a[0]))?.Friends.Remove(me.Id);
                Reply(me.Friends.Remove(Int(a[0])));
                break;
            case "friendComp.getFriendRequestList":
                Reply(Briefs(me.Requests, "otherID"));
                break;
            case "friendComp.decideAddFriend":
                if (me.Requests.Remove(Int(a[1])) && Bool(a[0]) && Store.Users.TryGetValue(Int(a[1]), out User? other))
                {
                    me.Friends.Add(other.Id);
                    other.Friends.Add(me.Id);
                }
                break;
            case "friendComp.requestAddFriend":
                RequestFriend(me, Int(a[0]));
                break;
            case "friendComp.getFriendRecommendList":
                Reply(Recommend(me));
                break;
            case "friendComp.searchPlayersByID":
                Reply(int.TryParse(Str(a[0]).Trim(), out int id) && Store.Users.TryGetValue(id, out User? found)
                    ? new JsonArray(Store.Brief(found, "id")) : new JsonArray());
                break;
            case "rankComp.getFriendRankList":
            {
                var ranked = me.Friends.Select(f => Store.Users.GetValueOrDefault(f)).OfType<User>().Append(me)
                    .OrderByDescending(u => Store.RankScore(u.Id, null, season)).ThenBy(u => u.Id).ToList();
                JsonArray list = new JsonArray();
                for (int i = 0; i < ranked.Count; i++)
                {
                    JsonObject row = Store.Brief(ranked[i], "id");
                    row["rankNum"] = i + 1;
                    list.Add(row);
                }
                Reply(list);
                break;
            }
            case "rankComp.getRankList":
            case "rankComp.getSeasonRankListByGameType":
            {
                bool inSeason = func == "rankComp.getSeasonRankListByGameType";
                var (list, mine) = Store.RankList(me, Int(a[0]), Int(a[1]), Str(a[2]), Str(a[3]), Str(a[4]), inSeason ? season : DateTime.MinValue);
                if (inSeason)
                {
                    Reply(list, mine, season.ToString("yyyy-MM"), Args(season.ToString("yyyy-MM-dd"), season.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd")));
                }
                else
                {
                    Reply(list, mine);
                }
                break;
            }
            case "rankComp.uploadSeasonPKGameRes":
                // Both players upload the same match; the room key keeps it once.
                if (!Store.PkResults.Any(r => r.RoomKey == Str(a[0])))
                {
                    Store.PkResults.Add(new PkRecord(Str(a[0]), Int(a[1]), Int(a[2]), Int(a[3]), Int(a[4]), DateTime.UtcNow));
                }
                break;
            case "rankComp.uploadSeasonSinglePlayerGameRes":
                Store.Scores.Add(new ScoreRecord(me.Id, Int(a[0]), Int(a[1]), DateTime.UtcNow));
                break;
            case "UserGameAnalyseComp.uploadUserGameAnalyse":
                Store.Plays.Add(new PlayRecord(me.Id, Int(a[0]), Int(a[1]), Int(a[2])));
                break;
            case "UserGameAnalyseComp.getUserGamePlayTime":
                Reply(new JsonArray(Store.Plays.Where(p => p.UserId == me.Id).GroupBy(p => p.GameType)
                    .Select(g => (JsonNode)new JsonObject { ["gameType"] = g.Key, ["totalDuration"] = g.Sum(p => p.Seconds) }).ToArray()));
                break;
            default:
                HandlePk(me, func, a);
                break;
        }
    }

    static JsonArray Briefs(IEnumerable<int> ids, string idKey) =>
        new JsonArray(ids.Select(id => Store.Users.GetValueOrDefault(id)).OfType<User>().Select(u => (JsonNode)Store.Brief(u, idKey)).ToArray());

    void RequestFriend(User me, int id)
    {
        if (id == me.Id || me.Friends.Contains(id) || !Store.Users.TryGetValue(id, out User? target))
        {
            Push("onAnyMessage", "好友请求发送失败");
            return;
        }
        target.Requests.Add(me.Id);
        Store.Online.GetValueOrDefault(id)?.Push("onRequestAddFriend");
    }

    // Other players who are not friends yet: first those met most often in PK rooms, then the
    // online ones; at most 10.
    static JsonArray Recommend(User me)
    {
        int PlayCount(User u) => Store.PkResults.Count(r => (r.P0 == me.Id && r.P1 == u.Id) || (r.P1 == me.Id && r.P0 == u.Id));
        return new JsonArray(Store.Users.Values.Where(u => u != me && !me.Friends.Contains(u.Id))
            .OrderByDescending(PlayCount).ThenByDescending(u => Store.Online.ContainsKey(u.Id)).ThenBy(u => u.Id).Take(10)
            .Select(u =>
            {
                JsonObject row = Store.Brief(u, "id");
                row["playCount"] = PlayCount(u);
                return (JsonNode)row;
            }).ToArray());
    }

    // Matching: a random match pairs two players waiting for the same game type; an invite
    // opens a room that the invited player's accept fills. A full room goes to both players
    // with the URL of this server's PK room socket.
    void HandlePk(User me, string func, JsonArray a)
    {
        switch (func)
        {
            case "pkComp.randomMatch":
            {
                StopWaiting(me.Id);
                PkRoom? room = Store.Waiting.FirstOrDefault(r => r.GameType == Int(a[1]));
                if (room == null)
                {
                    Store.Waiting.Add(NewRoom(Int(a[1]), a[0]));
                }
                else
                {
                    Store.Waiting.Remove(room);
                    Join(room, a[0]);
                }
                break;
            }
            case "pkComp.cancelRandomMatch":
                StopWaiting(Int(a[0]));
                break;
            case "pkComp.inviteFriendGamePK":
            case "pkComp.inviteOtherTryAgainGamePK":
            {
                PkRoom room = NewRoom(Int(a[1]), a[0]);
                room.Inviter = me.Id;
                room.InviterView = Str(a[3]);
                BusinessPeer? target = Store.Online.GetValueOrDefault(Int(a[2]));
                if (target == null)
                {
                    Store.PkRooms.Remove(room.Key);
                    Push("PKComp.onRejectPKInvite", room.InviterView);
                    break;
                }
                target.Push(func == "pkComp.inviteFriendGamePK" ? "PKComp.onInviteFriendGamePK" : "PKComp.onInviteOtherTryAgainGamePK",
                    a[0]?.DeepClone(), room.GameType, room.Key);
                break;
            }
            case "pkComp.acceptFriendGamePK":
            case "pkComp.acceptOtherTryAgainGamePK":
                if (Store.PkRooms.TryGetValue(Str(a[1]), out PkRoom? invited) && invited.Players.Count == 1)
                {
                    Join(invited, a[0]);
                }
                else
                {
                    Push("onAnyMessage", "加入房间失败");
                }
                break;
            case "pkComp.rejectPKInvite":
                if (Store.PkRooms.Remove(Str(a[0]), out PkRoom? rejected) && rejected.Players.Count == 1)
                {
                    Store.Online.GetValueOrDefault(rejected.Inviter)?.Push("PKComp.onRejectPKInvite", rejected.InviterView);
                }
                break;
            default:
                Console.WriteLine("[business] no such method: " + func);
                break;
        }
    }

    static PkRoom NewRoom(int gameType, JsonNode? playerInfo)
    {
        PkRoom room = new PkRoom { GameType = gameType };
        room.Players.Add(playerInfo?.DeepClone());
        Store.PkRooms[room.Key] = room;
        return room;
    }

    // Takes a player's random-match room, if any, out of the queue.
    static void StopWaiting(int userId)
    {
        foreach (PkRoom room in Store.Waiting.Where(r => PlayerId(r, 0) == userId).ToList())
        {
            Store.Waiting.Remove(room);
            Store.PkRooms.Remove(room.Key);
        }
    }

    public static int PlayerId(PkRoom room, int index) => Int(room.Players[index]?["playerID"]);

    static void Join(PkRoom room, JsonNode? playerInfo)
    {
        room.Players.Add(playerInfo?.DeepClone());
        for (int i = 0; i < room.Players.Count; i++)
        {
            BusinessPeer? peer = Store.Online.GetValueOrDefault(PlayerId(room, i));
            peer?.Push("PKComp.onGamePKMatchSuccess", room.Players.DeepClone(), i, room.Key, $"{peer.wsBase}/pk?uid={PlayerId(room, i)}");
        }
    }

    protected override void Leave()
    {
        if (user != null && Store.Online.GetValueOrDefault(user.Id) == this)
        {
            Store.Online.Remove(user.Id);
            user.OfflineTime = Store.Now;
            StopWaiting(user.Id);
        }
    }
}
