/*
 * Tests that the zaldarel serializer reads back what it writes, in JSON and in binary, for a
 * Sample holding a list, a dictionary, a nested object, a property and a byte array. Full builds
 * the reference object and AssertSameAsFull compares a read-back copy with a fresh Full, so each
 * round-trip test only writes and reads. Other tests cover all-null members and cut-short input,
 * which must throw EndOfStreamException within ReadSoon's ten seconds rather than hang.
 */
using Xunit;
using zaldarel;
using Json = zaldarel.Serialization.Json;

namespace ShotSimulator.Tests;

public class SerializationTests
{
    public class Inner
    {
        [Serialize] public double X;
        [Serialize] public string Tag;
    }

    public class Sample
    {
        [Serialize] public List<int> Items;
        [Serialize] public Dictionary<string, int> Map;
        [Serialize] public Inner Child;
        [Serialize] public string Name { get; set; }
        [Serialize] public byte[] Data;
        /// <summary>
        /// Left unmarked so that AssertSameAsFull can see it come back as 0 instead of 5 or 9.
        /// </summary>
        public int NotMarked = 5;
    }

    /// <summary>
    /// The values are chosen to exercise escaping and edge bytes: a map key with a quote and a
    /// newline, a tab and a backslash in Tag, a quote and CR LF in Name, and bytes 0 and 255 at
    /// both ends of the byte range.
    /// </summary>
    static Sample Full() => new Sample
    {
        Items = new List<int> { 3, -1, 7 },
        Map = new Dictionary<string, int> { ["a"] = 1, ["q\"k\n"] = 2 },
        Child = new Inner { X = 1.25, Tag = "tab\there \\ end" },
        Name = "say \"hi\"\r\nbye",
        Data = new byte[] { 0, 1, 255 },
        NotMarked = 9,
    };

    static void AssertSameAsFull(Sample r)
    {
        var s = Full();
        Assert.Equal(s.Items, r.Items);
        Assert.Equal(s.Map, r.Map);
        Assert.Equal((s.Child.X, s.Child.Tag), (r.Child.X, r.Child.Tag));
        Assert.Equal(s.Name, r.Name);
        Assert.Equal(s.Data, r.Data);
        Assert.Equal(0, r.NotMarked); // only the marked members are stored; no constructor runs
    }

    [Fact]
    public void JsonRoundTripKeepsListDictionaryNestedObjectAndEscapes()
    {
        var json = Full().ToJson();
        // The quote is written as backslash-quote and CR LF as the two-character escapes \r\n.
        Assert.Contains("\"Name\":\"say \\\"hi\\\"\\r\\nbye\"", json);
        AssertSameAsFull((Sample)Json.Serializer[typeof(Sample)].Deserialize(json));
        // A char goes in quotes and the text "null" stays text; a null object is written as null; a string-keyed pair
        // reads as the pair type asked for.
        Assert.Equal(',', Json.Serializer[typeof(char)].Deserialize(','.ToJson()));
        Assert.Equal("null", Json.Serializer[typeof(string)].Deserialize("null".ToJson()));
        Assert.Equal("null", ((object)null).ToJson(typeof(object)));
        // The tuple type reads the object's one pair; its value is turned into 5 only when
        // DeserializeNew is asked for int.
        var (key, value) = ((string, IElementDeserializer))Json.Serializer[typeof((string, IElementDeserializer))].Deserialize("{\"a\":5}");
        Assert.Equal(("a", 5), (key, (int)value.DeserializeNew(typeof(int))));
    }

    [Fact]
    public void BinaryRoundTripKeepsListDictionaryAndNestedObject()
    {
        AssertSameAsFull(Full().ToByte().FromByte<Sample>());
    }

    [Fact]
    public void JsonKeepsNullMembersIncludingNullBytes()
    {
        var json = new Sample().ToJson();
        // A null byte array is written as an explicit null, not left out and not written as an
        // empty array.
        Assert.Contains("\"Data\":null", json);
        var r = (Sample)Json.Serializer[typeof(Sample)].Deserialize(json);
        Assert.True(r.Items == null && r.Map == null && r.Child == null && r.Name == null && r.Data == null);
    }

    public class Save
    {
        [Serialize] public int Score;
    }

    // A read that hangs fails here with a TimeoutException instead of holding up the run.
    static Task<Save> ReadSoon(Func<object> read) => Task.Run(() => (Save)read()).WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task TruncatedJsonStringFailsAtOnceAndAWholeOneReads()
    {
        Assert.Equal(5, (await ReadSoon(() => Json.Serializer[typeof(Save)].Deserialize("{\"Score\":5}"))).Score);
        // The same text as above minus its closing brace.
        await Assert.ThrowsAsync<EndOfStreamException>(() => ReadSoon(() => Json.Serializer[typeof(Save)].Deserialize("{\"Score\":5")));
    }

    [Fact]
    public async Task TruncatedJsonFileFailsAtOnceAndAWholeOneReads()
    {
        var path = Path.GetTempFileName();
        path.FileWriteJson(new Save { Score = 5 });
        Assert.Equal(5, (await ReadSoon(() => path.FileReadJson<Save>())).Score);
        // Dropping the file's last character cuts the written JSON short.
        File.WriteAllText(path, File.ReadAllText(path)[..^1]);
        await Assert.ThrowsAsync<EndOfStreamException>(() => ReadSoon(() => path.FileReadJson<Save>()));
        File.Delete(path);
    }
}
