/*
 * Exercises the zaldarel file, compression, database, network and utility helpers in a temporary
 * directory that Dispose deletes. The file tests cover string, JSON, binary and PNG round trips,
 * the JSON fallback of FileLoadDouble, and CSV quoting. Others check zlib inflation, a SQLite
 * table reopened from disk, a chunked client-server exchange, the seeded random generator, and
 * Pool. xUnit creates a new instance for every test, so each test gets its own directory.
 */
using System.IO.Compression;
using System.Text;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;
using zaldarel;

namespace ShotSimulator.Tests;

public class IOTests : IDisposable
{
    /// <summary>
    /// The trailing slash lets every test build file paths by plain concatenation.
    /// </summary>
    readonly string Dir = Directory.CreateTempSubdirectory("iotests").FullName + "/";
    public void Dispose() => Directory.Delete(Dir, true);

    [Fact]
    public void FilesOfStringsJsonBytesAndImages()
    {
        // The file does not exist yet, so the factory's value is written and returned. The second
        // call finds the file and ignores its default.
        Assert.Equal("made", (Dir + "s.txt").FileReadString(() => "made"));
        Assert.Equal("made", (Dir + "s.txt").FileReadString("other"));

        var map = new Dictionary<string, int> { ["a"] = 1, ["b"] = -2 };
        (Dir + "m.json").FileWriteJson(map);
        Assert.Equal(map, (Dir + "m.json").FileReadJson<Dictionary<string, int>>());
        (Dir + "l.bin").FileWriteByte(new List<int> { 3, 1, 4 });
        Assert.Equal(new List<int> { 3, 1, 4 }, (Dir + "l.bin").FileReadByte<List<int>>());

        // Only pixel (1,0) of the 2x1 image is set, and it must come back unchanged after PNG
        // encoding.
        var img = new Image<Rgba32>(2, 1);
        img[1, 0] = new Rgba32(10, 20, 30, 255);
        (Dir + "i.png").FileWriteImage(img);
        Assert.Equal(new Rgba32(10, 20, 30, 255), (Dir + "i.png").FileReadImage<Rgba32>()[1, 0]);
    }

    [Fact]
    public void FileLoadDoubleFallsBackToJsonWhenTheBinaryCopyIsBroken()
    {
        // With neither file present, the default is returned.
        Assert.Equal(new List<int> { 7 }, (Dir + "d").FileLoadDouble(new List<int> { 7 }));
        (Dir + "d.json").FileWriteJson(new List<int> { 8, 9 });
        // One byte cannot hold the list, so the load must fall back to the JSON copy.
        File.WriteAllBytes(Dir + "d.bin", new byte[] { 1 });
        Assert.Equal(new List<int> { 8, 9 }, (Dir + "d").FileLoadDouble(new List<int>()));
        // The broken binary file now holds the value read from JSON.
        Assert.Equal(new List<int> { 8, 9 }, (Dir + "d.bin").FileReadByte<List<int>>());
    }

    class Row
    {
        public string Name;
        public int Score;
    }

    [Fact]
    public void WriteCsvQuotesOnlyWhatNeedsIt()
    {
        IO.WriteCsv(Dir + "r.csv", new[] { new Row { Name = "a,b", Score = 3 }, new Row { Name = "say \"hi\"", Score = -1 }, new Row() });
        // Each line ends with a comma after its last field. A field containing a comma or quote is
        // wrapped in quotes, with inner quotes doubled. The default Row's null Name is written as
        // an empty quoted field and its Score as 0.
        Assert.Equal("Name,Score,\n\"a,b\",3,\n\"say \"\"hi\"\"\",-1,\n\"\",0,\n", File.ReadAllText(Dir + "r.csv"));
    }

    [Fact]
    public void JavascriptZlibInflateUndoesZlibDeflate()
    {
        // 500 copies of a 12-character phrase give 6000 characters of very repetitive input.
        var text = string.Concat(Enumerable.Repeat("zlib stream ", 500));
        var packed = new MemoryStream();
        // Disposing the ZLibStream flushes the final block and checksum into packed. ToArray still
        // works on the closed MemoryStream.
        using (var z = new ZLibStream(packed, CompressionLevel.Optimal)) z.Write(Encoding.UTF8.GetBytes(text));
        Assert.Equal(text, Encoding.UTF8.GetString(IO.JavascriptZlibInflate(packed.ToArray())));
    }

    public class Shot
    {
        [SQL.PrimaryKey]
        public long Id { get; set; }
        public string Player { get; set; }
    }

    [Fact]
    public void SqlTableOnAFileKeepsRowsAndReadsThemBackThroughTheQueryBuilder()
    {
        var shots = new SQLite(Dir + "shots.db").GetTable<Shot>();
        // Ids 1 to 4 are inserted, and ann owns 1, 3 and 4.
        foreach (var (id, player) in new[] { (1L, "ann"), (2L, "bob"), (3L, "ann"), (4L, "ann") }) shots.Insert(new Shot { Id = id, Player = player }).Execute();
        // The newest 3 stay, as Log prunes its table.
        shots.Delete.MoreThan(nameof(Shot.Id), 3).Execute();
        // A second SQLite on the same file reads the rows back from disk.
        var reopened = new SQLite(Dir + "shots.db").GetTable<Shot>();
        // After the delete, ann keeps Ids 3 and 4, and descending order by Id gives 4 then 3.
        var ann = reopened.Select.Where(SQL.Param(nameof(Shot.Player)).Equal("ann")).OrderBy(nameof(Shot.Id)).Desc.Execute().Select(i => i.Id);
        Assert.Equal(new long[] { 4, 3 }, ann);
    }

    [Fact]
    public async Task BreakPointRequestInChunksIsAnsweredEndToEnd()
    {
        // The numbers 0 to 79 concatenated: 10 one-digit and 70 two-digit numbers make 150
        // characters.
        var request = string.Concat(Enumerable.Range(0, 80).Select(i => i.ToString()));
        var answer = "echo " + request + new string('x', 400);
        // 192-byte packs: the 150-byte request goes in 2 RSA+AES packs, the answer comes back in 4.
        var server = new IO.BreakPointServer(r => Encoding.UTF8.GetBytes("echo " + Encoding.UTF8.GetString(r.ToArray()) + new string('x', 400)), PackMaxSize: 192);
        var received = new TaskCompletionSource<string>();
        var sent = 0;
        IO.BreakPointClient client = null;
        client = new IO.BreakPointClient(data =>
        {
            // The callback waits until client is assigned, because it can run before the
            // constructor's result has been stored.
            SpinWait.SpinUntil(() => Volatile.Read(ref client) != null);
            Interlocked.Increment(ref sent);
            // Each reply goes straight back into the client, so the whole exchange happens inside
            // send callbacks, and sent counts every pack sent.
            var reply = server.Receive(data);
            // A slow line: the client ticks every 5 ms but must not send a pack again before its reply.
            Thread.Sleep(30);
            if (reply != null) client.Receive(reply);
        }, data => received.TrySetResult(Encoding.UTF8.GetString(data.ToArray())), MessageSendIntervalMileseconds: 5);
        client.Send(Encoding.UTF8.GetBytes(request));
        // The timeout turns a stalled exchange into a failure rather than a hung test.
        var got = await received.Task.WaitAsync(TimeSpan.FromSeconds(30));
        client.Dispose();
        server.Dispose();
        Assert.Equal(answer, got);
        // Public key, client id, 2 request packs, 3 requests for the answer's later packs.
        Assert.Equal(7, sent);
    }

    [Fact]
    public void SeededRandomRepeatsTheSubtractiveSequence()
    {
        var a = new zaldarel.Random(2024);
        var b = new zaldarel.Random(2024);
        var reference = new System.Random(2024);
        // With the same seed, both zaldarel generators and System.Random must give identical
        // values from Next with a range and from NextDouble. Seed keeps the value the generator
        // was built with.
        for (int i = 0; i < 100; i++)
        {
            var v = a.Next(-50, 50);
            Assert.Equal(reference.Next(-50, 50), v);
            Assert.Equal(v, b.Next(-50, 50));
        }
        Assert.Equal(reference.NextDouble(), a.NextDouble());
        Assert.Equal(2024, a.Seed);
    }

    [Fact]
    public void PoolReusesReturnedObjectsAndDisposesUsedUpOnes()
    {
        int made = 0, disposed = 0;
        // The factory counts creations, the predicate keeps a returned list only while it has
        // fewer than 3 items, and the last delegate counts discards.
        var pool = new Pool<List<int>>(() => { made++; return new List<int>(); }, l => l.Count < 3, l => disposed++);
        var first = pool.Get;
        pool.Return(first);
        // Get hands back the returned list instead of making a new one.
        Assert.Same(first, pool.Get);
        pool.Return(first);
        // Do borrows the pooled list, and afterwards it holds 3 items, so the predicate fails and
        // the list is discarded instead of kept.
        pool.Do(l => l.AddRange(new[] { 1, 2, 3 }));
        Assert.Equal(1, disposed);
        // The pool is empty now, so Get has to create the second list.
        Assert.NotSame(first, pool.Get);
        Assert.Equal(2, made);
        // The action's exception reaches the caller, and the borrowed list is still discarded.
        Assert.Throws<InvalidOperationException>(() => pool.Do(l => throw new InvalidOperationException()));
        Assert.Equal(2, disposed);
    }
}
