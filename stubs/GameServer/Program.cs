// Stand-in for the game's servers: the HTTP gate server (accounts, codes, avatars, custom
// leaderboards, calibration records, agreement texts, the SDK's account and season calls), the business WebSocket at /business
// (BusinessPeer.cs) and the PK room WebSocket at /pk (PkPeer.cs). It keeps everything in memory
// (Store.cs) and listens on 127.0.0.1 only, on the port given by --port or GAME_SERVER_PORT
// (default 11432; 0 picks a free one).
using System.Text.Json.Nodes;
using GameServer;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
string port = builder.Configuration["port"] ?? Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "11432";
builder.WebHost.UseUrls("http://127.0.0.1:" + int.Parse(port));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
WebApplication app = builder.Build();
// The client's URLs carry /ValsaNiaBusinessServer; it is taken off here, and paths without it work
// too.
app.UsePathBase("/ValsaNiaBusinessServer");
app.UseWebSockets();
app.UseRouting();

JsonObject R(int code, string msg, JsonNode? data = null) => new JsonObject { ["code"] = code, ["msg"] = msg, ["data"] = data };

// Fields come from the form, or from the query string as the SDK's ValsaNiaNetwork sends them.
void Gate(string path, Func<HttpContext, Func<string, string>, JsonObject> handler)
{
    app.MapPost(path, async (HttpContext ctx) =>
    {
        IFormCollection? form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
        string P(string key) => form != null && form.TryGetValue(key, out var v) ? v.ToString() : ctx.Request.Query[key].ToString();
        JsonObject res;
        lock (Store.Lock)
        {
            res = handler(ctx, P);
        }
        Console.WriteLine($"[gate] {path} -> {res["code"]} {res["msg"]}");
        return Results.Json(res, Store.Json);
    });
}

JsonObject Register(Func<string, string> p, string email, string phone)
{
    string username = p("username");
    if (username.Length == 0 || Store.ByName(username) != null)
    {
        return R(1, "该用户无法重复注册");
    }
    Store.Register(username, p("password"), email, phone);
    return R(0, "注册成功");
}

Gate("/gameLogin/register", (ctx, p) => Register(p, "", ""));
Gate("/gameLogin/register2", (ctx, p) => Register(p, p("email"), p("phone")));

Gate("/gameLogin/loginNormal", (ctx, p) =>
{
    User? u = Store.ByName(p("username"));
    return u == null ? R(1, "该用户尚未注册") : u.Password != p("password") ? R(2, "密码错误")
        : R(0, "登录成功", Store.NewToken(u) + "&" + WsBase(ctx) + "/business");
});

Gate("/gameLogin/completeUserInfo", (ctx, p) =>
{
    User? u = Store.ByName(p("username"));
    if (u == null || u.Password != p("password"))
    {
        return u == null ? R(1, "该用户尚未注册") : R(2, "密码错误");
    }
    u.Info["nickname"] = p("nickname");
    u.Info["gender"] = int.TryParse(p("gender"), out int gender) ? gender : 0;
    u.Info["birthday"] = p("birthday");
    u.Info["country"] = p("countryCode");
    u.Info["state"] = p("stateCode");
    u.Info["city"] = p("cityCode");
    return R(0, "保存成功");
});

// The same session token comes back, with the business socket URL of this server.
Gate("/gameLogin/loginByToken", (ctx, p) =>
{
    User? u = Store.ByToken(p("token"));
    return u == null ? R(1, "登录认证过期") : R(0, "登录成功", Store.TokenKey(p("token")) + "&" + WsBase(ctx) + "/business");
});

Gate("/gameLogin/getUserInfo", (ctx, p) =>
{
    User? u = Store.ByToken(p("token"));
    return u == null ? R(1, "登录认证过期") : R(0, "获取成功", u.Info.ToJsonString(Store.Json));
});

// The SDK's (ValsaNiaNetwork's) account calls: the same accounts, a login that answers with the bare session token,
// the profile as an object, and a registration that needs the code sent to the phone (serverIndex 0) or else to the
// email.
Gate("/BelraLio/login", (ctx, p) =>
{
    User? u = Store.ByName(p("username"));
    return u == null ? R(1, "该用户尚未注册") : u.Password != p("password") ? R(2, "密码错误") : R(0, "登录成功", Store.NewToken(u, "-"));
});

Gate("/BelraLio/getUserInfo", (ctx, p) =>
{
    User? u = Store.ByToken(p("token"));
    return u == null ? R(1, "登录认证过期") : R(0, "获取成功", u.Info.DeepClone());
});

Gate("/gameLogin/registerByCode", (ctx, p) =>
{
    string kind = p("serverIndex") == "0" ? "phone" : "email";
    return Store.UseCode(kind + ":" + p(kind), p("code")) ? Register(p, p("email"), p("phone")) : R(2, "验证码错误");
});

// A code is "sent" by printing it here, in the language the client asks for (0 Chinese).
foreach (string kind in new[] { "phone", "email" })
{
    string area = kind + "Validate/";
    string Kind = char.ToUpper(kind[0]) + kind.Substring(1);
    Gate("/" + area + "send" + Kind + "ValidateCode", (ctx, p) =>
    {
        string code = Store.NewCode(kind + ":" + p(kind));
        Console.WriteLine(p("language") == "0" ? $"[{kind}] 发给 {p(kind)} 的验证码: {code}" : $"[{kind}] code for {p(kind)}: {code}");
        return R(0, "发送成功");
    });
    Gate("/" + area + "validate" + Kind, (ctx, p) =>
        Store.UseCode(kind + ":" + p(kind), p("code")) ? R(0, "验证成功", Store.Signed(kind, p(kind))) : R(1, "验证码错误"));
    Gate("/gameLogin/listUsernamesBy" + Kind, (ctx, p) =>
    {
        List<User> users = Store.Users.Values.Where(u => u.S(kind) == p(kind)).ToList();
        return !Store.SignOk(kind + ":" + p(kind), p("timestamp"), p("sign")) ? R(-2, "验证已过期")
            : users.Count == 0 ? R(-1, "该用户尚未注册")
            : R(0, "获取成功", new JsonArray(users.Select(u => (JsonNode)Store.Signed("username", u.Username)).ToArray()));
    });
    Gate("/gameUser/save" + Kind, (ctx, p) =>
    {
        User? u = Store.ByToken(p("token"));
        if (u == null)
        {
            return R(1, "登录认证过期");
        }
        if (!Store.SignOk(kind + ":" + p(kind), p("timestamp"), p("sign")))
        {
            return R(-2, "验证已过期");
        }
        u.Info[kind] = p(kind);
        return R(0, "保存成功");
    });
}

Gate("/gameLogin/resetPassword", (ctx, p) =>
{
    User? u = Store.ByName(p("username"));
    if (!Store.SignOk("username:" + p("username"), p("timestamp"), p("sign")))
    {
        return R(-2, "验证已过期");
    }
    if (u == null)
    {
        return R(-1, "该用户尚未注册");
    }
    u.Password = p("password");
    return R(0, "修改成功");
});

Gate("/BelraLio/uploadAvatar", (ctx, p) =>
{
    User? u = Store.ByToken(p("token"));
    IFormFile? file = ctx.Request.Form.Files.GetFile("file");
    if (u == null || file == null)
    {
        return R(1, u == null ? "登录认证过期" : "上传失败");
    }
    using MemoryStream bytes = new MemoryStream();
    file.CopyTo(bytes);
    Store.Avatars[u.Id] = bytes.ToArray();
    // The query makes each upload a new URL, so a client never shows an older image from a cache.
    string url = $"{ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.PathBase}/avatar/{u.Id}.png?v={Store.Now}";
    u.Info["avatarID"] = -1;
    u.Info["avatarUrl"] = url;
    return R(0, "上传成功", new JsonObject { ["avatarID"] = -1, ["avatarUrl"] = url });
});

app.MapGet("/avatar/{id:int}.png", (int id) =>
{
    lock (Store.Lock)
    {
        return Store.Avatars.TryGetValue(id, out byte[]? png) ? Results.Bytes(png, "image/png") : Results.NotFound();
    }
});

// Custom leaderboards are keyed by secret, task, difficulty, mode and device; timeType is the
// client's TimeFilterType (0 this week, 1 this month, 2 this year). An upload answers with the
// week's board.
string BoardKey(Func<string, string> p) => string.Join('|', p("secret"), p("taskId"), p("difficultType"), p("modeType"), p("deviceType"));
DateTime Since(string timeType)
{
    DateTime today = DateTime.UtcNow.Date;
    return timeType == "1" ? new DateTime(today.Year, today.Month, 1) : timeType == "2" ? new DateTime(today.Year, 1, 1)
        : today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
}

Gate("/BelraLio/UploadCustomLeaderboardScore", (ctx, p) =>
{
    User? u = Store.ByToken(p("token"));
    if (u == null)
    {
        return R(1, "尚未登录");
    }
    Store.Boards.Add(new BoardRecord(u.Id, BoardKey(p), int.TryParse(p("score"), out int score) ? score : 0, DateTime.UtcNow));
    return R(0, "上传成功", Store.Board(u, BoardKey(p), Since("0")));
});

Gate("/BelraLio/GetCustomLeaderboard", (ctx, p) =>
{
    User? u = Store.ByToken(p("token"));
    return u == null ? R(1, "尚未登录") : R(0, "获取成功", Store.Board(u, BoardKey(p), Since(p("timeType"))));
});

// The SDK's season calls: its secret names the caller's game, which ranks as a game type of its own. Scores and PK
// results go in with the app's; a ranking is the season's (this month's) top rows of the asking player's area with
// the player's own row. rankType, which the SDK passes on without saying what it picks, is not read.
JsonObject SeasonRank(User me, Func<string, string> p, int count)
{
    var (list, mine) = Store.RankList(me, int.TryParse(p("rankArea"), out int area) ? area : 0, Store.SdkGameType(p("secret")),
        p("countryCode"), p("stateCode"), p("cityCode"), Store.Season);
    return new JsonObject { ["season"] = Store.Season.ToString("yyyy-MM"), ["list"] = new JsonArray(list.Take(count).Select(r => r!.DeepClone()).ToArray()), ["mine"] = mine[0]!.DeepClone() };
}

void Season(string path, Func<User, Func<string, string>, JsonObject> handler) => Gate("/BelraLio/" + path, (ctx, p) =>
    Store.ByToken(p("token")) is User u ? handler(u, p) : R(1, "尚未登录"));

Season("UploadSeasonSinglePlayerGameRes", (u, p) =>
{
    Store.Scores.Add(new ScoreRecord(u.Id, Store.SdkGameType(p("secret")), int.TryParse(p("score"), out int score) ? score : 0, DateTime.UtcNow));
    return R(0, "上传成功");
});

// Both players upload the same match; the room key keeps it once. gameRes 0 is the uploader's win, 1 the other's.
Season("UploadSeasonPKGameRes", (u, p) =>
{
    if (!Store.PkResults.Any(r => r.RoomKey == p("roomKey")))
    {
        Store.PkResults.Add(new PkRecord(p("roomKey"), Store.SdkGameType(p("secret")), u.Id, int.TryParse(p("p2ID"), out int p2) ? p2 : 0,
            int.TryParse(p("gameRes"), out int res) ? res : -1, DateTime.UtcNow));
    }
    return R(0, "上传成功");
});

Season("GetSeasonRankListByGameType", (u, p) => R(0, "获取成功", SeasonRank(u, p, 50)));
Season("GetSeasonRankListByCustom", (u, p) => R(0, "获取成功", SeasonRank(u, p, int.TryParse(p("count"), out int count) ? count : 50)));
Season("getUserRankByGameType", (u, p) => R(0, "获取成功", SeasonRank(u, p, 0)["mine"]!.DeepClone()));

// The SDK's remote calibration storage, by device MAC; the business socket's
// saveCalibrateRecord2 writes the same records.
Gate("/BelraLio/saveCalibrateRecord", (ctx, p) =>
{
    Store.Calibrate[p("mac")] = p("record");
    return R(0, "保存成功");
});

Gate("/BelraLio/getCalibrateRecord", (ctx, p) =>
    Store.Calibrate.TryGetValue(p("mac"), out string? record) ? R(0, "获取成功", record) : R(1, "没有记录"));

app.MapGet("/app/getUserAgreement", (string? language) => language == "en"
    ? "User agreement of the stand-in game server: accounts and scores live in its memory until it stops."
    : "替身游戏服务器的用户协议：账号和成绩只保存在它的内存中，直到它停止。");

app.MapGet("/app/{lang}/privacy-policy", (string lang) => lang == "en"
    ? "Privacy policy of the stand-in game server: nothing is written to disk or sent anywhere."
    : "替身游戏服务器的隐私政策：不写入磁盘，也不发送到任何地方。");

app.Map("/business", ctx => new BusinessPeer(WsBase(ctx)).Run(ctx));
app.Map("/pk", ctx => new PkPeer(int.TryParse(ctx.Request.Query["uid"], out int uid) ? uid : 0).Run(ctx));

await app.StartAsync();
Console.WriteLine("GameServer listening on " + string.Join(", ", app.Urls) + " (gate and sockets also under /ValsaNiaBusinessServer)");
await app.WaitForShutdownAsync();

static string WsBase(HttpContext ctx) => $"ws://{ctx.Request.Host}{ctx.Request.PathBase}";
