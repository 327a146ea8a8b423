// Stand-in for the game's servers: one WebSocket connection, business or PK room. Frames are JSON
// text; each incoming frame is handled under the store's lock, and outgoing frames queue up so
// that any handler can send to any connection.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace GameServer;

abstract class Peer
{
    readonly Channel<string> outbox = Channel.CreateUnbounded<string>();

    protected abstract void Handle(JsonObject frame);

    // Takes the connection out of the store, under its lock: when it ends, and when a business
    // connection changes user.
    protected abstract void Leave();

    public void Send(JsonObject frame) => outbox.Writer.TryWrite(frame.ToJsonString(Store.Json));

    // Closes the connection once the frames queued before it are sent.
    public void Close() => outbox.Writer.TryComplete();

    public async Task Run(HttpContext ctx)
    {
        if (!ctx.WebSockets.IsWebSocketRequest)
        {
            ctx.Response.StatusCode = 400;
            return;
        }
        WebSocket ws = await ctx.WebSockets.AcceptWebSocketAsync();
        CancellationToken stop = ctx.RequestServices.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
        Task writer = Task.Run(async () =>
        {
            await foreach (string text in outbox.Reader.ReadAllAsync())
            {
                await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
            {
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
        });
        try
        {
            for (string? text; (text = await Receive(ws, stop)) != null;)
            {
                lock (Store.Lock)
                {
                    try
                    {
                        Handle(JsonNode.Parse(text)!.AsObject());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[socket] bad frame " + text + ": " + e.Message);
                    }
                }
            }
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
        {
        }
        finally
        {
            lock (Store.Lock)
            {
                Leave();
            }
            Close();
            try
            {
                await writer;
            }
            catch (WebSocketException)
            {
            }
        }
    }

    static async Task<string?> Receive(WebSocket ws, CancellationToken stop)
    {
        byte[] buffer = new byte[8192];
        using MemoryStream text = new MemoryStream();
        while (true)
        {
            WebSocketReceiveResult r = await ws.ReceiveAsync(buffer, stop);
            if (r.MessageType == WebSocketMessageType.Close)
            {
                return null;
            }
            text.Write(buffer, 0, r.Count);
            if (r.EndOfMessage)
            {
                return Encoding.UTF8.GetString(text.ToArray());
            }
        }
    }

    protected static string Str(JsonNode? n) => n is JsonValue v && v.TryGetValue(out string? s) ? s : n?.ToJsonString() ?? "";

    protected static int Int(JsonNode? n) => n is JsonValue v && v.TryGetValue(out int i) ? i : 0;

    protected static bool Bool(JsonNode? n) => n is JsonValue v && v.TryGetValue(out bool b) && b;

    // Frame arguments from JSON nodes, ints, longs, bools and strings.
    protected static JsonArray Args(params object?[] args) => new JsonArray(args.Select(a => a switch
    {
        JsonNode n => n,
        int i => (JsonNode)i,
        long l => l,
        bool b => b,
        string s => s,
        _ => null,
    }).ToArray());
}
