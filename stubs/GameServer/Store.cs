// Stand-in for the game's servers: the in-memory store shared by the gate server, the business
// WebSocket and the PK rooms. Nothing is written to disk, so a restart starts with no accounts.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

// An account. Info is the profile in the client's UserInfo shape, kept as the client saves it.
sealed class User
{
    public int Id;
    public string Username = "";
    public string Password = "";
    public JsonObject Info = new JsonObject();
    // Unix ms of the last business-socket disconnect; 0 when never seen.
    public long OfflineTime;
    public HashSet<int> Friends = new HashSet<int>();
    // Users who asked to become friends with this one and wait for an answer.
    public HashSet<int> Requests = new HashSet<int>();

    public string S(string key) => Info[key] is JsonValue v && v.TryGetValue(out string? s) ? s : "";

    public int I(string key) => Info[key] is JsonValue v && v.TryGetValue(out int i) ? i : 0;
}

record ScoreRecord(int UserId, int GameType, int Score, DateTime Time);
record PkRecord(string RoomKey, int GameType, int P0, int P1, int GameRes, DateTime Time);
record PlayRecord(int UserId, int GameType, int Seconds, int ShootingCount);
record BoardRecord(int UserId, string Board, int Score, DateTime Time);

// A PK room of the business server: the players' MatchPlayerInfo objects in seat order.
sealed class PkRoom
{
    public string Key = Guid.NewGuid().ToString("N");
    public int GameType;
    public JsonArray Players = new JsonArray();
    public int Inviter;
    public string InviterView = "";
}

static class Store
{
    // Every request and every socket frame works on the store under this lock.
    public static readonly object Lock = new object();
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static readonly Dictionary<int, User> Users = new Dictionary<int, User>();
    public static readonly Dictionary<string, int> Tokens = new Dictionary<string, int>();
    public static readonly Dictionary<string, (string Code, long Until)> Codes = new Dictionary<string, (string, long)>();
    // Calibration record of a device, by MAC.
    public static readonly Dictionary<string, string> Calibrate = new Dictionary<string, string>();
    public static readonly Dictionary<int, byte[]> Avatars = new Dictionary<int, byte[]>();
    public static readonly Dictionary<int, BusinessPeer> Online = new Dictionary<int, BusinessPeer>();
    public static readonly Dictionary<string, PkRoom> PkRooms = new Dictionary<string, PkRoom>();
    public static readonly List<PkRoom> Waiting = new List<PkRoom>();
    public static readonly List<ScoreRecord> Scores = new List<ScoreRecord>();
    public static readonly List<PkRecord> PkResults = new List<PkRecord>();
    public static readonly List<PlayRecord> Plays = new List<PlayRecord>();
    public static readonly List<BoardRecord> Boards = new List<BoardRecord>();

    // The game type that an SDK caller's secret ranks as, numbered after the app's own.
    static readonly Dictionary<string, int> SdkGames = new Dictionary<string, int>();

    static readonly byte[] SignKey = RandomNumberGenerator.GetBytes(32);
    static int nextId = 10001;

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    // The season is the calendar month.
    public static DateTime Season => new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);

    public static int SdkGameType(string secret) => SdkGames.TryGetValue(secret, out int type) ? type : SdkGames[secret] = 1000 + SdkGames.Count;

    public static User? ByName(string username) => Users.Values.FirstOrDefault(u => u.Username == username);

    public static User Register(string username, string password, string email, string phone)
    {
        User u = new User { Id = nextId++, Username = username, Password = password };
        u.Info = new JsonObject { ["id"] = u.Id, ["nickname"] = username, ["email"] = email, ["phone"] = phone };
        Users[u.Id] = u;
        return u;
    }

    public static void Delete(User u)
    {
        Users.Remove(u.Id);
        foreach (string key in Tokens.Where(t => t.Value == u.Id).Select(t => t.Key).ToList())
        {
            Tokens.Remove(key);
        }
        foreach (User other in Users.Values)
        {
            other.Friends.Remove(u.Id);
            other.Requests.Remove(u.Id);
        }
    }

    // A token is "<user id>&<secret>"; the gate appends the business socket URL as the third
    // field, so only the first two fields name the session. The SDK puts its token into query
    // strings unescaped, so its token joins the two with "-".
    public static string NewToken(User u, string separator = "&")
    {
        string key = u.Id + separator + Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        Tokens[key] = u.Id;
        return key;
    }

    public static string TokenKey(string token) => string.Join('&', token.Split('&').Take(2));

    public static User? ByToken(string token) =>
        Tokens.TryGetValue(TokenKey(token), out int id) && Users.TryGetValue(id, out User? u) ? u : null;

    // A code for "phone:<number>" or "email:<address>", valid for 5 minutes.
    public static string NewCode(string subject)
    {
        string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        Codes[subject] = (code, Now + 5 * 60 * 1000);
        return code;
    }

    public static bool UseCode(string subject, string code) =>
        Codes.TryGetValue(subject, out var c) && c.Code == code && c.Until > Now && Codes.Remove(subject);

    public static string Sign(string subject, long timestamp) =>
        Convert.ToHexString(HMACSHA256.HashData(SignKey, Encoding.UTF8.GetBytes(subject + "|" + timestamp)));

    // A sign handed out by this server for subject, at most 10 minutes old.
    public static bool SignOk(string subject, string timestamp, string sign) =>
        long.TryParse(timestamp, out long t) && Now - t < 10 * 60 * 1000 && Sign(subject, t) == sign;

    public static JsonObject Signed(string kind, string value)
    {
        long now = Now;
        return new JsonObject { [kind] = value, ["timestamp"] = now, ["sign"] = Sign(kind + ":" + value, now) };
    }

    // A user as the friend lists show one, with the id under idKey.
    public static JsonObject Brief(User u, string idKey) => new JsonObject
    {
        [idKey] = u.Id,
        ["avatarID"] = u.I("avatarID"),
        ["avatarUrl"] = u.S("avatarUrl"),
        ["nickname"] = u.S("nickname"),
        ["online"] = Online.ContainsKey(u.Id),
        ["offlineTime"] = u.OfflineTime,
    };

    // Rank score of a game type since a time: PK wins in that type plus the best single-player
    // score in it. With no game type, the sum over every type played.
    public static int RankScore(int userId, int? gameType, DateTime since)
    {
        int Of(int type) =>
            PkResults.Count(r => r.GameType == type && r.Time >= since && (r.GameRes == 0 ? r.P0 : r.GameRes == 1 ? r.P1 : 0) == userId)
            + Scores.Where(s => s.UserId == userId && s.GameType == type && s.Time >= since).Select(s => s.Score).DefaultIfEmpty(0).Max();
        return gameType is int g ? Of(g) : Scores.Select(s => s.GameType).Concat(PkResults.Select(r => r.GameType)).Distinct().Sum(Of);
    }

    // The ranking of the players in an area (0 world, 1 country, 2 state, 3 city): the top 50
    // with a score, and the asking player's own row.
    public static (JsonArray List, JsonArray Mine) RankList(User me, int area, int gameType, string country, string state, string city, DateTime since)
    {
        var ranked = Users.Values
            .Where(u => u == me || ((area < 1 || u.S("country") == country) && (area < 2 || u.S("state") == state) && (area < 3 || u.S("city") == city)))
            .Select(u => (User: u, Score: RankScore(u.Id, gameType, since)))
            .OrderByDescending(x => x.Score).ThenBy(x => x.User.Id).ToList();
        JsonObject Row(int i) => new JsonObject
        {
            ["rankNum"] = i + 1,
            ["userID"] = ranked[i].User.Id,
            ["score"] = ranked[i].Score,
            ["avatarID"] = ranked[i].User.I("avatarID"),
            ["avatarUrl"] = ranked[i].User.S("avatarUrl"),
            ["nickname"] = ranked[i].User.S("nickname"),
            ["country"] = ranked[i].User.S("country"),
        };
        JsonArray list = new JsonArray(Enumerable.Range(0, Math.Min(50, ranked.Count)).Where(i => ranked[i].Score > 0).Select(i => (JsonNode)Row(i)).ToArray());
        return (list, new JsonArray(Row(ranked.FindIndex(x => x.User == me))));
    }

    // A custom leaderboard in the client's RankingData shape: each player's best score since a
    // time, the top 4 and the asking player's own row.
    public static JsonArray Board(User me, string board, DateTime since)
    {
        var best = Boards.Where(b => b.Board == board && b.Time >= since && Users.ContainsKey(b.UserId))
            .GroupBy(b => b.UserId).Select(g => (User: Users[g.Key], Score: g.Max(b => b.Score)))
            .OrderByDescending(x => x.Score).ThenBy(x => x.User.Id).ToList();
        JsonArray rows = new JsonArray();
        for (int i = 0; i < best.Count; i++)
        {
            if (i < 4 || best[i].User == me)
            {
                rows.Add(new JsonObject
                {
                    ["userName"] = best[i].User.S("nickname"),
                    ["avatarId"] = best[i].User.I("avatarID"),
                    ["avatarUrl"] = best[i].User.S("avatarUrl"),
                    ["rank"] = i + 1,
                    ["score"] = best[i].Score,
                    ["isSelf"] = best[i].User == me,
                });
            }
        }
        return rows;
    }
}
