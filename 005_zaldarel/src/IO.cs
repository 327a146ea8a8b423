/*
 * Provides file, image, JSON, binary and CSV storage helpers and path handling, plus a paired
 * BreakPointServer and BreakPointClient that move byte messages in size-limited encrypted packs.
 * The client splits each message into packs stored in SQL tables, sends them through an OnSend
 * callback from a background loop, and sends again any pack not acknowledged in time. The server
 * reassembles packs per client and message, hands the whole message to OnReceive, and splits the
 * answer into packs that the client fetches one by one. On both sides, lock(this) guards the
 * tables against the public calls and the background loop at once. Defining DEBUG here keeps this
 * file's Debug.WriteLine calls compiled in.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Reflection;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;

namespace zaldarel
{
    /// <summary>
    /// Most helpers are extension methods on a path string, so calls read as
    /// path.FileReadJson&lt;T&gt;(); WriteCsv, JavascriptZlibInflate and ReturnJson are plain
    /// static methods.
    /// </summary>
    public static class IO
    {
        /// <summary>
        /// ImageSharp's Save(path) picks the encoder from the file extension, so the extension
        /// decides the written format.
        /// </summary>
        public static void FileWriteImage<TPixel>(this string Path, Image<TPixel> o) where TPixel : unmanaged, IPixel<TPixel> => o.Save(Path);
        public static void FileWriteImage(this string Path, Image o) => o.Save(Path);
        /// <summary>
        /// Without a pixel type the image is decoded to RgbaVector pixels, which keep each channel
        /// as a float.
        /// </summary>
        public static Image FileReadImage(this string Path) => Image.Load<RgbaVector>(Path);
        public static Image<TPixel> FileReadImage<TPixel>(this string Path) where TPixel : unmanaged, IPixel<TPixel> => Image.Load<TPixel>(Path);
        public static void FileWriteString(this string Path, string o)
        {
            // Writes UTF-8 and replaces any existing file.
            File.WriteAllText(Path, o, Encoding.UTF8);
        }
        public static string FileReadString(this string Path)
        {
            return File.ReadAllText(Path);
        }
        public static string FileReadString(this string Path, string Default)
        {
            // A missing file is created holding the default, so the default is returned once and
            // later calls read the stored text; an existing file is never compared with the
            // default or replaced by it.
            if (!File.Exists(Path))
            {
                FileWriteString(Path, Default);
                return Default;
            }
            else return File.ReadAllText(Path);
        }
        public static string FileReadString(this string Path, Func<string> Default)
        {
            // The factory runs only when the file is missing, so an expensive default is not built
            // on every read.
            if (!File.Exists(Path))
            {
                string ret = Default();
                FileWriteString(Path, ret);
                return ret;
            }
            else return File.ReadAllText(Path);
        }
        /// <summary>
        /// Same create-on-miss rule as FileReadString, using the binary serializer through
        /// FileWriteByte and FileReadByte.
        /// </summary>
        public static T FileReadByte<T>(this string Path, T Default)
        {
            if (!File.Exists(Path))
            {
                FileWriteByte(Path, Default);
                return Default;
            }
            else return FileReadByte<T>(Path);
        }
        /// <summary>
        /// Same create-on-miss rule, with JSON through FileWriteJson and FileReadJson.
        /// </summary>
        public static T FileReadJson<T>(this string Path, T Default)
        {
            if (!File.Exists(Path))
            {
                FileWriteJson(Path, Default);
                return Default;
            }
            else return FileReadJson<T>(Path);
        }
        public static T FileReadByte<T>(this string Path, Func<T> Default)
        {
            if (!File.Exists(Path))
            {
                T ret = Default();
                FileWriteByte(Path, ret);
                return ret;
            }
            else return FileReadByte<T>(Path);
        }
        public static T FileReadJson<T>(this string Path, Func<T> Default)
        {
            if (!File.Exists(Path))
            {
                T ret = Default();
                FileWriteJson(Path, ret);
                return ret;
            }
            else return FileReadJson<T>(Path);
        }
        /// <summary>
        /// Writes the same object twice, as Path.bin and Path.json, so FileLoadDouble can fall back
        /// to the JSON copy when the binary one cannot be read.
        /// </summary>
        public static void FileSaveDouble(this string Path, object o)
        {
            FileWriteByte(Path + ".bin", o);
            FileWriteJson(Path + ".json", o);
        }
        /// <summary>
        /// Reads Path.bin first. On any failure there it reads Path.json and rewrites Path.bin from
        /// it, so the next load takes the binary path again. A failure reading the JSON copy is not
        /// caught and reaches the caller.
        /// </summary>
        public static T FileLoadDouble<T>(this string Path)
        {
            string p1 = Path + ".bin";
            try
            {
                return FileReadByte<T>(p1);
            }
            catch (Exception)
            {
                string p2 = Path + ".json";
                T ret = FileReadJson<T>(p2);
                FileWriteByte(p1, ret);
                return ret;
            }
        }
        public static T FileLoadDouble<T>(this string Path, T Default)
        {
            string p1 = Path + ".bin";
            // A binary file that exists but fails to deserialize is skipped here and falls through
            // to the JSON copy.
            if (File.Exists(p1))
            {
                try
                {
                    return FileReadByte<T>(p1);
                }
                catch (Exception)
                {

                }
            }
            {
                string p2 = Path + ".json";
                // The default is written to both files only when neither copy exists; a JSON file
                // that exists but fails to parse throws to the caller.
                if (File.Exists(p2))
                {
                    T ret = FileReadJson<T>(p2);
                    FileWriteByte(p1, ret);
                    return ret;
                }
                else
                {
                    FileWriteByte(p1, Default);
                    FileWriteJson(p2, Default);
                    return Default;
                }
            }
        }
        public static T FileLoadDouble<T>(this string Path, Func<T> Default)
        {
            string p1 = Path + ".bin";
            if (File.Exists(p1))
            {
                try
                {
                    return FileReadByte<T>(p1);
                }
                catch (Exception)
                {

                }
            }
            {
                string p2 = Path + ".json";
                if (File.Exists(p2))
                {
                    T ret = FileReadJson<T>(p2);
                    FileWriteByte(p1, ret);
                    return ret;
                }
                else
                {
                    // The factory is called only when neither copy exists.
                    T ret = Default();
                    FileWriteByte(p1, ret);
                    FileWriteJson(p2, ret);
                    return ret;
                }
            }
        }
        public static void FileAppend(this string Path, string o)
        {
            File.AppendAllText(Path, o, Encoding.UTF8);
        }
        public static void FileAppendLine(this string Path, string o)
        {
            // Lines end with CRLF whatever the platform.
            File.AppendAllText(Path, o + "\r\n", Encoding.UTF8);
        }
        public static void FileAppend(this string Path, object o)
        {
            // Objects are appended as their JSON text, and this overload puts no separator between
            // them.
            File.AppendAllText(Path, o?.ToJson(), Encoding.UTF8);
        }
        public static void FileAppendLine(this string Path, object o)
        {
            // A null object appends only the CRLF, because o?.ToJson() yields null and
            // concatenation turns it into an empty string.
            File.AppendAllText(Path, o?.ToJson() + "\r\n", Encoding.UTF8);
        }
        /// <summary>
        /// Quotes a cell only when it holds a comma, a CRLF pair or a double quote, and doubles
        /// inner quotes. For example a"b becomes "a""b" and x,y becomes "x,y". Null and empty input
        /// both give an empty quoted cell "".
        /// </summary>
        private static string ToCSV(string s)
        {
            if (s == null || s.Length == 0)
                return "\"\"";

            StringBuilder sb = new StringBuilder();

            bool mustQuote = (s.Contains(",") || s.Contains("\r\n") || s.Contains("\""));
            if (mustQuote)
            {
                if (s.Contains("\""))
                {
                    sb.Append(String.Format("\"{0}\"", s.Replace("\"", "\"\"")));
                }
                else
                {
                    sb.Append(String.Format("\"{0}\"", s));
                }
            }
            else
                sb.Append(s);

            return sb.ToString();
        }
        public static void WriteCsv<T>(string path, IEnumerable<T> objects)
        {
            string s = "";

            // Columns are all instance fields, public and non-public, so the compiler-generated
            // backing fields of auto-properties are included; properties themselves are not read.
            var fieldInfos = typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

            foreach (var fieldInfo in fieldInfos)
            {
                // Every header and row cell is followed by a comma, so each line ends in a comma
                // before its newline.
                s += fieldInfo.DeclaringName() + ",";
            }
            s += "\n";

            foreach (var o in objects)
            {
                foreach (var fieldInfo in fieldInfos)
                {
                    var a = fieldInfo.GetValue(o);

                    // Strings and nulls go through ToCSV for quoting, so a null field writes an
                    // empty quoted cell; every other value is written with ToString and no
                    // quoting.
                    if (a == null || a.GetType() == typeof(string))
                    {
                        s += ToCSV(a as string) + ",";
                    }
                    else
                        s += a.ToString() + ",";
                }
                s += "\n";
            }

            // The whole CSV is built in memory as one string and written once, replacing any
            // existing file; rows end in a bare \n.
            File.WriteAllText(path, s, Encoding.UTF8);
        }
        /// <summary>
        /// Copies in 2000-byte chunks until Read returns 0, which marks the end of the input, then
        /// flushes the output.
        /// </summary>
        private static void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            var bytes = new Byte[2000];
            int len;
            while ((len = input.Read(bytes, 0, 2000)) > 0)
            {
                output.Write(bytes, 0, len);
            }
            output.Flush();
        }
        /// <summary>
        /// Fully decompresses zlib-framed data (deflate data with the two-byte zlib header and
        /// Adler-32 trailer that ZLibStream expects) into a new array.
        /// </summary>
        public static byte[] JavascriptZlibInflate(byte[] str)
        {
            var output = new MemoryStream();
            var zipOut = new ZLibStream(new MemoryStream(str), CompressionMode.Decompress);
            var input = new MemoryStream(str);
            input.Position = 0;
            try
            {
                CopyStream(zipOut, output);
            }
            finally
            {
                zipOut.Close();
                output.Close();
                input.Close();
            }
            // MemoryStream.ToArray still works after the stream is closed, so reading the result
            // after the finally block is valid.
            return output.ToArray();
        }
        /// <summary>
        /// Builds a JSON object in which code is always present and msg and data appear only when
        /// non-null. For example, ReturnJson(0, "ok") gives the keys code and msg only.
        /// </summary>
        public static string ReturnJson(int code, string msg = null, object data = null)
        {
            var output = new Dictionary<string, object>();
            output.Add("code", code);
            if (msg != null) output.Add("msg", msg);
            if (data != null) output.Add("data", data);
            return output.ToJson();
        }
        public static string PathToParentDirectory(this string Path)
        {
            // One trailing separator is dropped first, so a/b/c/ yields a/b rather than a/b/c. If
            // no separator remains, the result is empty, so a bare name has an empty parent.
            if ("/\\".Contains(Path.LastOrDefault())) Path = Path.Remove(Path.Length - 1);
            {
                int Index = Path.LastIndexOfAny(new char[] { '/', '\\' });
                if (Index != -1) return Path.Sub(0, Index);
                else return "";
            }
        }
        public static string PathToName(this string Path)
        {
            // After a trailing separator is removed, a trailing colon is removed too, so a drive
            // root such as C:\ gives C. Otherwise the text after the last / or \ is returned; with
            // no separator Index + 1 is 0 and the whole string comes back.
            if ("/\\".Contains(Path.LastOrDefault())) Path = Path.Remove(Path.Length - 1);
            if (':' == Path.LastOrDefault()) Path = Path.Remove(Path.Length - 1);
            {
                int Index = Path.LastIndexOfAny(new char[] { '/', '\\' });
                return Path.Sub(Index + 1);
            }
        }
        public static string PathToExtension(this string Path)
        {
            string Name = Path.PathToName();
            // The extension comes from the name alone, so a dot in a directory name is ignored.
            // archive.tar.gz gives gz, and a name without a dot gives an empty string.
            int Index = Name.LastIndexOf('.');
            if (Index != -1) return Name.Sub(Index + 1);
            else return "";
        }
        /// <summary>
        /// ToPath must already end in a separator, because names are appended to it directly; each
        /// recursive call adds a trailing / to keep this true. Directory.CreateDirectory succeeds
        /// when the folder already exists.
        /// </summary>
        private static void CopyDirectory(this string FromPath, string ToPath, bool overwrite)
        {
            Directory.CreateDirectory(ToPath);
            foreach (var path in Directory.GetFiles(FromPath))
                File.Copy(path, ToPath + PathToName(path), overwrite);
            foreach (var path in Directory.GetDirectories(FromPath))
                CopyDirectory(path, ToPath + PathToName(path) + "/", overwrite);
        }
        /// <summary>
        /// When FromPath is neither a file nor a directory, nothing happens. For a directory, / is
        /// appended to ToPath unless it already ends in / or \, as CopyDirectory requires; an empty
        /// ToPath makes Last() throw.
        /// </summary>
        public static void CopyPath(this string FromPath, string ToPath, bool overwrite)
        {
            if (File.Exists(FromPath))
            {
                // For a single file the destination's parent folder is created first, because
                // File.Copy does not create directories.
                string parentPath = PathToParentDirectory(ToPath);
                if (!Directory.Exists(parentPath)) Directory.CreateDirectory(parentPath);
                File.Copy(FromPath, ToPath, overwrite);
            }
            else if (Directory.Exists(FromPath))
                CopyDirectory(FromPath, ToPath + ("/\\".Contains(ToPath.Last()) ? "" : "/"), overwrite);
        }
        /// <summary>
        /// Removes a file or a whole directory tree. Any exception is swallowed, so callers get no
        /// sign of failure and must check ExistPath when it matters.
        /// </summary>
        public static void DeletePath(this string Path)
        {
            try
            {
                if (File.Exists(Path)) File.Delete(Path);
                if (Directory.Exists(Path)) Directory.Delete(Path, true);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Moves a file or a directory. Once a file has moved, FromPath no longer exists, so the
        /// directory branch is skipped. Exceptions, including one for an existing target, are
        /// ignored.
        /// </summary>
        public static void MovePath(this string FromPath, string ToPath)
        {
            try
            {
                if (File.Exists(FromPath)) File.Move(FromPath, ToPath);
                if (Directory.Exists(FromPath)) Directory.Move(FromPath, ToPath);
            }
            catch (Exception)
            {

            }
        }
        public static bool ExistPath(this string Path)
        {
            return File.Exists(Path) || Directory.Exists(Path);
        }
        public static bool IsValidFileName(this string s)
        {
            // Rejects any of these characters; the set includes the comma as well as the path
            // separators and wildcard characters.
            foreach (char c in new char[] { '\\', '/', ':', ',', '*', '?', '\"', '<', '>', '|' })
                if (s.Contains(c)) return false;
            return true;
        }
        /// <summary>
        /// Creates the parent folder when the path has one and deletes any existing file, then
        /// opens with CreateNew so the stream starts empty. When type is null the runtime type of o
        /// is used, which requires o to be non-null.
        /// </summary>
        public static void FileWriteByte(this string Path, object o, Type type = null)
        {
            string d = System.IO.Path.GetDirectoryName(Path);
            if (!string.IsNullOrEmpty(d) && !Directory.Exists(d)) Directory.CreateDirectory(d);

            if (File.Exists(Path)) File.Delete(Path);
            using (FileStream fs = new FileStream(Path, FileMode.CreateNew, FileAccess.Write)) { o.ToByte(fs, type ?? o.GetType()); };
        }
        /// <summary>
        /// Same steps as FileWriteByte, with the JSON serializer; Indent is passed through to it.
        /// </summary>
        public static void FileWriteJson(this string Path, object o, Type type = null, bool Indent = false)
        {
            string d = System.IO.Path.GetDirectoryName(Path);
            if (!string.IsNullOrEmpty(d) && !Directory.Exists(d)) Directory.CreateDirectory(d);

            if (File.Exists(Path)) File.Delete(Path);
            using (FileStream fs = new FileStream(Path, FileMode.CreateNew, FileAccess.Write)) { o.ToJson(fs, type ?? o.GetType(), Indent); };
        }
        /// <summary>
        /// FileMode.Open throws FileNotFoundException for a missing file; the overloads that take a
        /// default check File.Exists first to avoid this.
        /// </summary>
        public static T FileReadByte<T>(this string Path)
        {
            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read)) { return fs.FromByte<T>();}
        }
        public static T FileReadJson<T>(this string Path)
        {
            using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read)) {  return fs.FromJson<T>(); }
        }
        /// <summary>
        /// Server half of the pack protocol. Each request becomes a Pack whose ClientID, MessageID
        /// and ID choose the action: 0 asks for the public key, a negative ClientID registers, and
        /// a positive one sends, acknowledges or fetches packs. Message.PackCount holds the state:
        /// positive is the number of packs still missing, long.MaxValue means OnReceive is running,
        /// and negative is the negated number of reply packs. A background task removes idle
        /// clients and stalled messages.
        /// </summary>
        public class BreakPointServer
        {
            /// <summary>
            /// One row per registered client; Timestamp is the last activity in milliseconds and
            /// drives idle cleanup.
            /// </summary>
            public class Client
            {
                [SQL.PrimaryKey]
                public long ID { get; set; } = 0;
                public long Timestamp { get; set; } = 0;
                public Client(long ID, long Timestamp)
                {
                    this.ID = ID;
                    this.Timestamp = Timestamp;
                }
            }
            /// <summary>
            /// Keyed by ClientID and ID; PackCount carries the state encoding used by Receive and
            /// the cleanup loop, and Timestamp carries the last activity.
            /// </summary>
            public class Message
            {
                [SQL.PrimaryKey]
                public long ClientID { get; set; } = 0;
                [SQL.PrimaryKey]
                public long ID { get; set; } = 0;
                public long PackCount { get; set; } = 0;
                public long Timestamp { get; set; } = 0;
                public Message(long ClientID, long ID, long PackCount, long Timestamp)
                {
                    this.ClientID = ClientID;
                    this.ID = ID;
                    this.PackCount = PackCount;
                    this.Timestamp = Timestamp;
                }
            }
            /// <summary>
            /// Pack data keyed by client, message and pack ID: incoming packs while a message is
            /// assembled, and outgoing reply packs once OnReceive has answered.
            /// </summary>
            public class Pack
            {
                [SQL.PrimaryKey]
                public long ClientID { get; set; } = 0;
                [SQL.PrimaryKey]
                public long MessageID { get; set; } = 0;
                [SQL.PrimaryKey]
                public long ID { get; set; } = 0;
                public byte[] Data { get; set; } = null;
                public Pack(long ClientID, long MessageID, long ID, byte[] Data)
                {
                    this.ClientID = ClientID;
                    this.MessageID = MessageID;
                    this.ID = ID;
                    this.Data = Data;
                }
            }
            public RSAAES Rsaaes;
            private Func<IEnumerable<byte>, bool> AcceptClient;
            protected Func<IEnumerable<byte>, IEnumerable<byte>> OnReceive;
            protected SQL.Table<Message> SQLMessage;
            protected SQL.Table<Client> SQLClient;
            protected SQL.Table<Pack> SQLPack;
            protected Random Random;
            protected bool Disposed;
            /// <summary>
            /// How many messages per client are kept; TryDeleteMessage drops older ones beyond this
            /// count.
            /// </summary>
            protected long MessageMaxCount;
            protected long PackMaxCount;
            /// <summary>
            /// Largest ciphertext accepted, never below one RSA block.
            /// </summary>
            protected long PackMaxSize;
            /// <summary>
            /// Payload bytes per reply pack: PackMaxSize rounded down to the AES block size, minus
            /// 16 for the two longs every reply pack starts with.
            /// </summary>
            protected long AESPlainPackSize;
            /// <summary>
            /// Any query failure gives 0, which Receive treats as an unknown message.
            /// </summary>
            public long PackCount(long ClientID, long MessageID)
            {
                try
                {
                    long c = SQLMessage.Select.Where(SQL.Param(nameof(Message.ClientID)).Equal(ClientID).And.Param(nameof(Message.ID)).Equal(MessageID)).ExecuteScalar<long>(nameof(Message.PackCount));
                    return c;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            /// <summary>
            /// Selects the row by ClientID and MessageID; the template's other values are 0.
            /// </summary>
            public void SetPackCount(long ClientID, long MessageID, long PackCount)
            {
                SQLMessage.Update().Set(nameof(Message.PackCount), PackCount).Where(SQL.Equal(new Message(ClientID, MessageID, 0, 0), null)).Execute();
            }
            /// <summary>
            /// Current UTC time in milliseconds, the unit of every stored Timestamp.
            /// </summary>
            public static long NewTimestamp { get => Extension.ToTimestampMilliseconds(DateTime.UtcNow); }
            /// <summary>
            /// Refreshes both the client and the message. A message whose PackCount is
            /// long.MaxValue keeps its old timestamp, so the processing timeout counts from when
            /// OnReceive started, not from the latest retry. Failures are only logged.
            /// </summary>
            protected void UpdateTimestamp(long ClientID, long MessageID)
            {
                try
                {
                    long Timestamp = NewTimestamp;
                    SQLClient.Update(new Client(ClientID, Timestamp)).Execute();
                    SQLMessage.Update().Set(nameof(Message.Timestamp), Timestamp)
                        .Where(SQL.Equal(new Message(ClientID, MessageID, 0, 0), null)
                            .And.Param(nameof(Message.PackCount)).NotEqual(long.MaxValue))
                        .Execute();
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
            }
            /// <summary>
            /// Packs are deleted before the message row.
            /// </summary>
            private void DeleteMessage(long ClientID, long MessageID)
            {
                SQLPack.Delete.Where(SQL.Equal(new Pack(ClientID, MessageID, 0, null), null)).Execute();
                SQLMessage.Delete.Where(SQL.Equal(new Message(ClientID, MessageID, 0, 0), null)).Execute();
            }
            /// <summary>
            /// 包含删除Message和Pack。
            /// </summary>
            /// <param name="ClientID"></param>
            private void DeleteClient(long ClientID)
            {
                SQLMessage.Delete.Where(SQL.Param(nameof(Message.ClientID)).Equal(ClientID)).Execute();
                SQLPack.Delete.Where(SQL.Param(nameof(Pack.ClientID)).Equal(ClientID)).Execute();
                SQLClient.Delete.Where(SQL.Param(nameof(Client.ID)).Equal(ClientID)).Execute();
            }
            /// <summary>
            /// Keeps the MessageMaxCount newest messages of the client by Timestamp and deletes the
            /// rest. With the default of 1, starting a new message discards every older one,
            /// including replies not yet fetched. Limit(int.MaxValue) is there because SQLite's
            /// OFFSET needs a LIMIT clause.
            /// </summary>
            private void TryDeleteMessage(long ClientID)
            {
                var a = SQLMessage.Select.Where(SQL.Param(nameof(Message.ClientID)).Equal(ClientID))
                                        .OrderBy(nameof(Message.Timestamp)).Desc.Limit(int.MaxValue).Offset(MessageMaxCount)
                                        .Execute(nameof(Message.ID));
                foreach (var v in a)
                    DeleteMessage(ClientID, v.ID);
            }
            /// <summary>
            /// Defaults are one message per client, 128 packs, 1048576-byte packs, a new 1024-bit
            /// RSA key, and an in-memory SQLite database when Sql is null. All three tables share
            /// the database of the Message table.
            /// </summary>
            public BreakPointServer(Func<IEnumerable<byte>, IEnumerable<byte>> OnReceive = null,
                Func<IEnumerable<byte>, bool> AcceptClient = null,
                long MessageMaxCount = 1, long PackMaxCount = 128, long PackMaxSize = 1024 * 1024,
                Crypto.RSA RSA = null, Crypto.AES DefaultAES = null, SQLite Sql = null, Random Random = null,
                int ClientTimeoutMilesecond = 60000, int ClientTimeoutKeepCount = 1,
                int MessageReceiveTimeoutMilesecond = 60000, int MessageProcessTimeoutMilesecond = 300000, int TimeoutCheckIntervalMilesecond = 30000)
            {
                Rsaaes = new RSAAES(RSA, DefaultAES);
                this.MessageMaxCount = MessageMaxCount;
                this.PackMaxCount = PackMaxCount;
                // PackMaxSize is raised to at least one RSA ciphertext block, because every
                // request begins with an RSA block that must fit.
                if (PackMaxSize < Rsaaes.RSA.CiphertextByteSize) PackMaxSize = Rsaaes.RSA.CiphertextByteSize;
                this.PackMaxSize = (PackMaxSize > Rsaaes.RSA.CiphertextByteSize) ? PackMaxSize : Rsaaes.RSA.CiphertextByteSize;
                // Example, if Crypto.AES.BlockSize is 16: a PackMaxSize of 1048576 gives 1048576 -
                // 0 - 16 = 1048560 payload bytes, and a PackMaxSize of 1000 gives 1000 - 8 - 16 =
                // 976.
                AESPlainPackSize = PackMaxSize - PackMaxSize % Crypto.AES.BlockSize - 16;
                // Without a check, every registration is accepted.
                this.AcceptClient = AcceptClient ?? (_ => true);
                this.OnReceive = OnReceive;
                SQLMessage = Sql is null ? new SQLiteInMemory().GetTable<Message>() : Sql.GetTable<Message>();
                SQLClient = SQLMessage.SQL.GetTable<Client>();
                SQLPack = SQLMessage.SQL.GetTable<Pack>();
                this.Random = Random ?? new Random();
                Disposed = false;
                Task task = null;
                // The cleanup loop runs until Dispose sets Disposed. Each of its three sections
                // takes the same lock as Receive, and after each pass the loop waits
                // TimeoutCheckIntervalMilesecond.
                task = Task.Run(() =>
                {
                    while (!Disposed)
                    {
                        {
                            lock (this)
                            {
                                // Clients are sorted newest first and the ClientTimeoutKeepCount
                                // newest are skipped, so those are never removed however idle.
                                // Every other client silent for longer than
                                // ClientTimeoutMilesecond is deleted together with its messages
                                // and packs.
                                long Tmp = NewTimestamp - ClientTimeoutMilesecond;
                                var a = SQLClient.Select
                                    .OrderBy(nameof(Client.Timestamp)).Desc.Limit(int.MaxValue)
                                    .Offset(ClientTimeoutKeepCount)
                                    .Execute();
                                foreach (var b in a) if (b.Timestamp < Tmp) DeleteClient(b.ID);
                            }
                            lock (this)
                            {
                                // Messages still being received (PackCount from 1 to long.MaxValue
                                // - 1) that get no new pack within MessageReceiveTimeoutMilesecond
                                // are dropped with their stored packs.
                                long Tmp = NewTimestamp - MessageReceiveTimeoutMilesecond;
                                var a = SQLMessage.Select.Where(SQL.Param(nameof(Message.Timestamp)).LessThan(Tmp)
                                    .And.Param(nameof(Message.PackCount)).Between(1, long.MaxValue - 1))
                                    .Execute(nameof(Message.ClientID), nameof(Message.ID));
                                foreach (var v in a)
                                {
                                    DeleteMessage(v.ClientID, v.ID);
                                }
                            }
                            lock (this)
                            {
                                // Messages stuck in OnReceive (PackCount long.MaxValue) for longer
                                // than MessageProcessTimeoutMilesecond get a reply pack 0 whose
                                // header is -ID with a count of 0, and PackCount -1. Later fetches
                                // then return that pack, which the client ignores, and the check
                                // in Receive discards the late OnReceive result.
                                long Tmp = NewTimestamp - MessageProcessTimeoutMilesecond;
                                var a = SQLMessage.Select.Where(SQL.Param(nameof(Message.Timestamp)).LessThan(Tmp)
                                       .And.Param(nameof(Message.PackCount)).Equal(long.MaxValue))
                                       .Execute(nameof(Message.ClientID), nameof(Message.ID));
                                foreach (var v in a)
                                {
                                    SQLPack.Insert(new Pack(v.ClientID, v.ID, 0, (-v.ID).ToByte().Combine(((long)0).ToByte()).ToArray())).Execute();
                                    SetPackCount(v.ClientID, v.ID, -1);
                                }
                            }
                        }
                        // Waiting on this task from inside itself only pauses the loop for the
                        // interval, since the task cannot finish while it waits.
                        task.Wait(TimeoutCheckIntervalMilesecond);
                    }
                });
            }
            /// <summary>
            /// Turns one request ciphertext into a reply ciphertext, or null when there is nothing
            /// to send. Replies are encrypted only with the AES key from the request (derived from
            /// the ClientID, or DefaultAES for a key request). Any exception is logged and gives
            /// null.
            /// </summary>
            public IEnumerable<byte> Receive(IEnumerable<byte> Ciphertext)
            {
                try
                {
                    // Oversized input is refused before any decryption work.
                    if (Ciphertext.Count() > PackMaxSize) return null;
                    var arr = Rsaaes.Decode(Ciphertext);
                    var Request = arr.p;
                    var AES = arr.r;
                    if (Request == null) return null;
                    if (Request.ClientID == 0)//需要公钥
                        return AES.Encode(Rsaaes.RSA.PublicKeyBinary);
                    if (Request.ClientID < 0)//需要分配ClientID
                    {
                        if (!AcceptClient(Request.Data)) return null;
                        //有锁校验，添加ClientID
                        long ClientID;
                        lock (this)
                        {
                            do
                            {
                                // Adding 1 to a draw from 0 upward keeps the ID positive and never
                                // 0, since 0 means a key request. The draw repeats until the ID is
                                // unused.
                                ClientID = Random.NextLong(0, long.MaxValue) + 1;
                            } while (SQLClient.Select.ExecuteContain(new Client(ClientID, 0)));
                            SQLClient.Insert(new Client(ClientID, NewTimestamp)).Execute();
                        }
                        // The registration reply is four longs: the new ClientID, MessageMaxCount,
                        // PackMaxCount and PackMaxSize. It is encrypted with the key derived from
                        // the negative ID the client chose, which is the key the client decrypts
                        // with.
                        return AES.Encode(ClientID.ToByte().Combine(MessageMaxCount.ToByte()).Combine(PackMaxCount.ToByte()).Combine(PackMaxSize.ToByte()));
                    }
                    //合法的ClientID不可能为0
                    IEnumerable<byte> DataGet = null;
                    lock (this)
                    {
                        // A reply of the single long 0 tells the client it is unknown, or was just
                        // removed; every other reply starts with the MessageID, or its negation
                        // for reply packs.
                        if (!SQLClient.Select.ExecuteContain(new Client(Request.ClientID, 0))) return AES.Encode(((long)0).ToByte());// 不是注册过的Client
                        if (Request.MessageID == 0)//终止连接
                        {
                            DeleteClient(Request.ClientID);
                            return AES.Encode(((long)0).ToByte());
                        }
                        // A positive MessageID with pack ID 0 drops the message and its packs; the
                        // -1 reply tells the client the server no longer has the message.
                        if (Request.MessageID > 0 && Request.ID == 0)//完全删除Message
                        {
                            DeleteMessage(Request.ClientID, Request.MessageID);
                            return AES.Encode(Request.MessageID.ToByte().Combine((-1L).ToByte()));
                        }
                        // Activity on a retransmission request (negative MessageID) is recorded
                        // against the positive ID.
                        UpdateTimestamp(Request.ClientID, Math.Abs(Request.MessageID));
                        long p = 0;
                        // A reply pack is fetched when the client asks with a negative MessageID
                        // or when the message already has a reply (negative PackCount). The pack
                        // with the requested ID is returned, or pack 0 when none has that ID. p is
                        // assigned only for a positive MessageID; the other branch returns first.
                        if (
                            Request.MessageID < 0 //请求重传
                            || (p = PackCount(Request.ClientID, Request.MessageID)) < 0
                            )
                        {
                            Request.MessageID = Math.Abs(Request.MessageID);
                            return AES.Encode(
                                SQLPack.Select.Where(SQL.Equal(new Pack(Request.ClientID, Request.MessageID, 0, null), null)
                                .And.Param(nameof(Pack.ID)).Equal(Request.ID))
                                .ExecuteScalar<byte[]>(nameof(Pack.Data))
                                ?? SQLPack.Select.Where(SQL.Equal(new Pack(Request.ClientID, Request.MessageID, 0, null), null)
                                    .And.Param(nameof(Pack.ID)).Equal(0))
                                    .ExecuteScalar<byte[]>(nameof(Pack.Data)));
                        }
                        // long.MaxValue means OnReceive is still running for this message, so
                        // repeated packs get no answer.
                        if (p == long.MaxValue) return null;
                        // p == 0 means the server has no such message, so this must be a first
                        // pack. ID -1 is a whole message in one pack, ID -n opens an n-pack
                        // message, and a positive ID gets -1 so the client restarts.
                        if (p == 0)
                        {
                            if (Request.ID > 0)
                                return AES.Encode(Request.MessageID.ToByte().Combine((-1L).ToByte()));
                            else if (Request.ID == -1)
                            {
                                // PackCount long.MaxValue marks the message as being processed
                                // before the lock is released.
                                SQLMessage.Insert(new Message(Request.ClientID, Request.MessageID, long.MaxValue, NewTimestamp)).Execute();
                                TryDeleteMessage(Request.ClientID);
                                DataGet = Request.Data;
                            }
                            else
                            {
                                // Example: ID -3 announces three packs. This first pack is stored
                                // as pack 0, PackCount becomes 2 (the number still missing), and
                                // the reply 0 acknowledges pack 0.
                                SQLMessage.Insert(new Message(Request.ClientID, Request.MessageID, -Request.ID - 1, NewTimestamp)).Execute();
                                TryDeleteMessage(Request.ClientID);
                                Request.ID = 0;
                                SQLPack.Insert(Request).Execute();
                                return AES.Encode(Request.MessageID.ToByte().Combine(((long)0).ToByte()));
                            }
                        }
                        else
                        {
                            // A negative ID on a known message is a repeated first pack; -2 tells
                            // the client pack 0 has already arrived.
                            if (Request.ID < 0)
                                return AES.Encode(Request.MessageID.ToByte().Combine((-2L).ToByte()));
                            // A duplicate pack is only acknowledged again, so PackCount counts
                            // each pack once.
                            if (SQLPack.Select.ExecuteContain(new Pack(Request.ClientID, Request.MessageID, Request.ID, null)))
                                return AES.Encode(Request.MessageID.ToByte().Combine(Request.ID.ToByte()));
                            else if (p > 1)
                            {
                                SQLPack.Insert(Request).Execute();
                                SetPackCount(Request.ClientID, Request.MessageID, p - 1);
                                return AES.Encode(Request.MessageID.ToByte().Combine(Request.ID.ToByte()));
                            }
                            else
                            {
                                // The last missing pack has arrived. The message switches to
                                // processing, the packs are joined in ID order from pack 0, and
                                // then they are removed, so only reply packs are stored under this
                                // message afterwards.
                                SQLPack.Insert(Request).Execute();
                                SetPackCount(Request.ClientID, Request.MessageID, long.MaxValue);
                                var x = SQLPack.Select.WhereEqual(new Pack(Request.ClientID, Request.MessageID, 0, null))
                                    .OrderBy(nameof(Pack.ID)).Asc.Execute(nameof(Pack.Data));
                                foreach (var v in x)
                                    DataGet = DataGet.Combine(v.Data);
                                SQLPack.Delete.Where(SQL.Equal(new Pack(Request.ClientID, Request.MessageID, 0, null), null)).Execute();
                            }
                        }
                    }
                    // OnReceive runs outside the lock so a slow handler does not block other
                    // requests; a null result or an exception gives an empty reply.
                    if (DataGet != null)
                    {
                        IEnumerable<byte> Send = null;
                        try
                        {
                            Send = OnReceive?.Invoke(DataGet);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine(e);
                        }
                        if (Send == null) Send = new byte[0];
                        lock (this)
                        {
                            // If the message was deleted or timed out while OnReceive ran,
                            // PackCount is no longer long.MaxValue and the result is discarded.
                            if (PackCount(Request.ClientID, Request.MessageID) != long.MaxValue) return null;
                            // Ceiling division with a minimum of one, so an empty reply still has
                            // pack 0. Example: 2500 bytes with AESPlainPackSize 1000 gives packNum
                            // 3. Packs 1 and 2 are stored with the header (-MessageID, k), and
                            // pack 0, returned at once, carries (-MessageID, -3) and the first
                            // 1000 bytes.
                            long packNum = (Send.Count() / AESPlainPackSize) + (Send.Count() % AESPlainPackSize == 0 ? 0 : 1);
                            if (packNum == 0) packNum = 1;
                            for (long k = 1; k < packNum; k++) SQLPack.Insert(new Pack(Request.ClientID, Request.MessageID, k, (-Request.MessageID).ToByte().Combine(k.ToByte()).Combine(Send.Sub((int)(AESPlainPackSize * k), (int)(AESPlainPackSize * (k + 1)))).ToArray())).Execute();
                            var b = (-Request.MessageID).ToByte().Combine((-packNum).ToByte()).Combine(Send.Sub(0, (int)AESPlainPackSize));
                            SQLPack.Insert(new Pack(Request.ClientID, Request.MessageID, 0, b.ToArray())).Execute();
                            // A negative PackCount marks the message as answered, so later fetches
                            // are served from the stored packs.
                            SetPackCount(Request.ClientID, Request.MessageID, -packNum);
                            return AES.Encode(b);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
                return null;
            }
            /// <summary>
            /// Only stops the cleanup loop after its current wait; the tables and keys stay as they
            /// are.
            /// </summary>
            public void Dispose()
            {
                Disposed = true;
            }
            /// <summary>
            /// Holds the private RSA key and the default AES key, and turns a request ciphertext
            /// back into a Pack together with the AES key to answer with.
            /// </summary>
            public class RSAAES
            {
                public Crypto.RSA RSA;
                protected Crypto.AES DefaultAES;
                public RSAAES(Crypto.RSA RSA = null, Crypto.AES DefaultAES = null)
                {
                    // Without a supplied key a new 1024-bit RSA key is made, so a client must
                    // fetch its public key with a ClientID 0 request.
                    this.RSA = RSA ?? new Crypto.RSA(1024);
                    this.DefaultAES = DefaultAES ?? new Crypto.AESDynamic("zaldarel");
                }
                /// <summary>
                /// Ciphertext shorter than one RSA block is read with DefaultAES, exactly one block
                /// with RSA alone, and anything longer as one RSA block followed by an AES tail.
                /// The first 8 plaintext bytes are the ClientID. A positive ID is followed by
                /// MessageID, pack ID and payload; 0 or a negative ID is followed by payload only.
                /// Any failure returns the default tuple, whose null Pack Receive rejects.
                /// </summary>
                public (Pack p, Crypto.AES r) Decode(IEnumerable<byte> Ciphertext)
                {
                    try
                    {
                        int N = RSA.CiphertextByteSize;
                        IEnumerable<byte> TmpBack = null;
                        IEnumerable<byte> Tmp;
                        if (Ciphertext.Count() < N)
                            Tmp = DefaultAES.Decode(Ciphertext);
                        else if (Ciphertext.Count() == N) Tmp = RSA.Decode(Ciphertext);
                        else
                        {
                            Tmp = RSA.Decode(Ciphertext.Sub(0, N));
                            TmpBack = Ciphertext.Sub(N);
                        }
                        var Head8 = Tmp.Sub(0, 8);
                        var ClientID = Head8.FromByte<long>();
                        Crypto.AES AES;
                        if (ClientID == 0) AES = DefaultAES;
                        else AES = new Crypto.AESDynamic(Head8, Head8);
                        if (ClientID > 0)
                            return (new Pack(ClientID, Tmp.Sub(8, 16).FromByte<long>(), Tmp.Sub(16, 24).FromByte<long>(), Tmp.Sub(24).Combine(AES.Decode(TmpBack)).ToArray()), AES);
                        else
                            return (new Pack(ClientID, 0, 0, Tmp.Sub(8).Combine(AES.Decode(TmpBack)).ToArray()), AES);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e);
                        return default;
                    }
                }
            }
        }
        /// <summary>
        /// Client half of the pack protocol. Send queues a message as packs, and a background loop
        /// sends them through OnSend, paced by MessageSendIntervalMileseconds, after first getting
        /// the server's public key and a ClientID. Receive updates pack and message state from each
        /// reply and calls OnReceive with the joined reply, or with null when a message fails.
        /// PackCount is 0 while queued, positive while sending, and negative while the reply is
        /// collected (minus the packs still missing).
        /// </summary>
        public class BreakPointClient
        {
            /// <summary>
            /// Single row holding the current ClientID (0 for none, negative while registering,
            /// positive once assigned) and the limits the server sent.
            /// </summary>
            public class ClientInfo
            {
                [SQL.PrimaryKey]
                public long ID { get; set; } = 0;
                public long MessageMaxCount { get; protected set; } = 0;
                public long PackMaxCount { get; protected set; } = 0;
                public long RSAAESPlainPackSize { get; protected set; } = 0;
                public ClientInfo(long ID, long MessageMaxCount, long PackMaxCount, long RSAAESPlainPackSize)
                {
                    this.ID = ID;
                    this.MessageMaxCount = MessageMaxCount;
                    this.PackMaxCount = PackMaxCount;
                    this.RSAAESPlainPackSize = RSAAESPlainPackSize;
                }
            }
            public class Message
            {
                [SQL.PrimaryKey]
                public long ID { get; set; } = 0;
                public long PackCount { get; set; } = 0;
                public long Timestamp { get; set; } = 0;
                public Message() { }
                public Message(long ID, long PackCount, long Timestamp)
                {
                    this.ID = ID;
                    this.PackCount = PackCount;
                    this.Timestamp = Timestamp;
                }
            }
            /// <summary>
            /// Outgoing pack data. Timestamp is when the pack was last sent: long.MaxValue means
            /// not due, and 0 means due at once.
            /// </summary>
            public class SendPack
            {
                [SQL.PrimaryKey]
                public long MessageID { get; protected set; } = 0;
                [SQL.PrimaryKey]
                public long ID { get; protected set; } = 0;
                public byte[] Data { get; protected set; } = null;
                public long Timestamp { get; protected set; } = 0;
                public SendPack() { }
                public SendPack(long MessageID, long ID, byte[] Data, long Timestamp)
                {
                    this.MessageID = MessageID;
                    this.ID = ID;
                    this.Data = Data;
                    this.Timestamp = Timestamp;
                }
            }
            /// <summary>
            /// Reply packs from the server. A row with empty Data and Timestamp 0 is a pack not yet
            /// fetched, and long.MaxValue marks one that has arrived.
            /// </summary>
            public class ReceivePack
            {
                [SQL.PrimaryKey]
                public long MessageID { get; protected set; } = 0;
                [SQL.PrimaryKey]
                public long ID { get; protected set; } = 0;
                public byte[] Data { get; protected set; } = null;
                public long Timestamp { get; protected set; } = 0;
                public ReceivePack() { }
                public ReceivePack(long MessageID, long ID, byte[] Data, long Timestamp)
                {
                    this.MessageID = MessageID;
                    this.ID = ID;
                    this.Data = Data;
                    this.Timestamp = Timestamp;
                }
            }
            public BreakPointClient(Action<IEnumerable<byte>> OnSend = null, Action<IEnumerable<byte>> OnReceive = null,
                Crypto.RSAPublic RSA = null, Crypto.AES DefaultAES = null, long DefaultPackMaxSize = 1024 * 1024,
                long MessageSendIntervalMileseconds = 100, long MessageTimeoutMileseconds = 60000,
                SQL SQL = null, Random Random = null, Func<IEnumerable<byte>> AcceptClientData = null)
            {
                Rsaaes = new RSAAES(RSA, DefaultAES);
                // The callback is started on the thread pool, so it runs outside the caller's lock
                // and cannot hold it up.
                this.OnSend = new Action<IEnumerable<byte>>(data =>
                {
                    Task.Run(() => OnSend?.Invoke(data));
                });
                this.OnReceive = OnReceive;
                SQLMessage = SQL is null ? new SQLiteInMemory().GetTable<Message>() : SQL.GetTable<Message>();
                SQLClientInfo = SQLMessage.SQL.GetTable<ClientInfo>();
                SQLSendPack = SQLMessage.SQL.GetTable<SendPack>();
                SQLReceivePack = SQLMessage.SQL.GetTable<ReceivePack>();
                this.Random = Random ?? new Random();
                this.AcceptClientData = AcceptClientData ?? new Func<IEnumerable<byte>>(() => new byte[0]);
                Disposed = false;
                this.MessageSendIntervalMileseconds = MessageSendIntervalMileseconds;
                this.MessageTimeoutMileseconds = MessageTimeoutMileseconds;
                // This temporary 1024-bit key only supplies block sizes for the initial pack size,
                // before the server's limits are known.
                var rsa = new Crypto.RSA(1024);
                if (DefaultPackMaxSize < rsa.CiphertextByteSize) DefaultPackMaxSize = rsa.CiphertextByteSize;
                // The RSA block carries PlaintextByteSize bytes, minus 8 for the ClientID and 16
                // for the MessageID and pack ID. The AES tail gets the remaining ciphertext room
                // rounded down to the AES block size. Hence the payload is PlaintextByteSize +
                // tail - 24.
                SQLClientInfo.Insert(new ClientInfo(0, 0, 0, rsa.PlaintextByteSize + DefaultPackMaxSize - rsa.CiphertextByteSize - (DefaultPackMaxSize - rsa.CiphertextByteSize) % Crypto.AES.BlockSize - 24)).Execute();
                Task task = null;
                // TrySend runs under the lock once MessageSendIntervalMileseconds have passed
                // since the last send made from any path; otherwise the loop sleeps for the rest
                // of the interval.
                task = Task.Run(() =>
                  {
                      while (!Disposed)
                      {
                          var now = NewTimestamp;
                          var BetweenLastTry = now - LastTrySendTimestamp;
                          if (BetweenLastTry >= MessageSendIntervalMileseconds)
                          {
                              lock (this) TrySend();
                              task.Wait((int)MessageSendIntervalMileseconds);
                          }
                          else task.Wait((int)(MessageSendIntervalMileseconds - BetweenLastTry));
                      }
                  });
            }
            /// <summary>
            /// These properties query the single ClientInfo row on every access, so changes made by
            /// UpdateClientInfo are seen at once.
            /// </summary>
            protected ClientInfo clientInfo { get => SQLClientInfo.Select.Execute().First(); }
            protected long ClientID { get => SQLClientInfo.Select.ExecuteScalar<long>(nameof(ClientInfo.ID)); }
            protected long MessageMaxCount { get => SQLClientInfo.Select.ExecuteScalar<long>(nameof(ClientInfo.MessageMaxCount)); }
            protected long PackMaxCount { get => SQLClientInfo.Select.ExecuteScalar<long>(nameof(ClientInfo.PackMaxCount)); }
            protected long RSAAESPlainPackSize { get => SQLClientInfo.Select.ExecuteScalar<long>(nameof(ClientInfo.RSAAESPlainPackSize)); }
            protected long PackCount(long MessageID)
            {
                return SQLMessage.Select.Where(SQL.Param(nameof(Message.ID)).Equal(MessageID)).ExecuteScalar<long>(nameof(Message.PackCount));
            }
            protected void SetPackCount(long MessageID, long PackCount)
            {
                SQLMessage.Update().Set(nameof(Message.PackCount), PackCount).Where(SQL.Param(nameof(Message.ID)).Equal(MessageID)).Execute();
            }
            protected RSAAES Rsaaes;
            private Func<IEnumerable<byte>> AcceptClientData;
            protected Action<IEnumerable<byte>> OnSend;
            protected Action<IEnumerable<byte>> OnReceive;
            protected SQL.Table<Message> SQLMessage;
            protected SQL.Table<ClientInfo> SQLClientInfo;
            protected SQL.Table<SendPack> SQLSendPack;
            protected SQL.Table<ReceivePack> SQLReceivePack;
            protected Random Random;
            protected bool Disposed;
            protected long MessageSendIntervalMileseconds;
            protected long MessageTimeoutMileseconds;
            protected static long NewTimestamp { get => Extension.ToTimestampMilliseconds(DateTime.UtcNow); }
            /// <summary>
            /// A random positive ID, redrawn until no Message row uses it; the server keys its
            /// packs by the same ID.
            /// </summary>
            protected long NewMessageID
            {
                get
                {
                    long NewID;
                    do { NewID = Random.NextLong(0, long.MaxValue) + 1; }
                    while (SQLMessage.Select.Where(SQL.Equal(new Message(NewID, 0, 0), null)).ExecuteCount() != 0);
                    return NewID;
                }
            }
            /// <summary>
            /// Reports a failed message by calling OnReceive with null, then removes the message;
            /// an exception from the handler is only logged.
            /// </summary>
            protected void FailOnReceive(long MessageID)
            {
                try
                {
                    OnReceive?.Invoke(null);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
                DeleteMessage(MessageID);
            }
            /// <summary>
            /// Zero arguments keep the stored value. Messages with PackCount 0 or more restart
            /// under new IDs, re-split only when the pack size changed. Messages collecting a reply
            /// are failed, since the server holds no messages under a new ClientID.
            /// </summary>
            protected void UpdateClientInfo(long clientID, long messageMaxCount = 0, long packMaxCount = 0, long rSAAESPlainPackSize = 0)
            {
                if (messageMaxCount == 0) messageMaxCount = MessageMaxCount;
                if (packMaxCount == 0) packMaxCount = PackMaxCount;
                // The old pack size is read before the row is replaced, so a change can be
                // detected.
                var tmp = RSAAESPlainPackSize;
                if (rSAAESPlainPackSize == 0) rSAAESPlainPackSize = tmp;
                SQLClientInfo.Delete.Insert(new ClientInfo(clientID, messageMaxCount, packMaxCount, rSAAESPlainPackSize)).Execute();
                var a = SQLMessage.Select.Where(SQL.Param(nameof(Message.PackCount)).MoreThan(-1)).Execute(nameof(Message.ID));
                foreach (var v in a) RenewMessage(v.ID, tmp != rSAAESPlainPackSize);
                var b = SQLMessage.Select.Where(SQL.Param(nameof(Message.PackCount)).LessThan(0)).Execute(nameof(Message.ID));
                foreach (var v in b) FailOnReceive(v.ID);
            }
            /// <summary>
            /// Moves a message to a fresh ID with PackCount 0, so SendSendPack starts it again from
            /// pack 0, and drops reply packs stored under the old ID. With Resize the stored packs
            /// are joined in order and split again at the current pack size. Otherwise they are
            /// moved with Timestamp long.MaxValue, so none is due until the restart.
            /// </summary>
            protected void RenewMessage(long MessageID, bool Resize = false)
            {
                var NewID = NewMessageID;
                SQLMessage.Update().Set(nameof(Message.ID), NewID).Set(nameof(Message.PackCount), 0).Where(SQL.Param(nameof(Message.ID)).Equal(MessageID)).Execute();
                SQLReceivePack.Delete.Where(SQL.Param(nameof(ReceivePack.MessageID)).Equal(MessageID)).Execute();
                if (Resize)
                {
                    var res = SQLSendPack.Select.Where(SQL.Param(nameof(SendPack.MessageID)).Equal(MessageID)).OrderBy(nameof(SendPack.ID)).Asc.Execute(nameof(SendPack.Data));
                    IEnumerable<byte> ips = new byte[0];
                    foreach (var v in res) ips = ips.Combine(v.Data);
                    StoreSendPack(NewID, ips);
                    SQLSendPack.Delete.Where(SQL.Param(nameof(SendPack.MessageID)).Equal(MessageID)).Execute();
                }
                else
                    SQLSendPack.Update().Set(nameof(SendPack.MessageID), NewID).Set(nameof(SendPack.Timestamp), long.MaxValue).Where(SQL.Param(nameof(SendPack.MessageID)).Equal(MessageID)).Execute();
            }
            /// <summary>
            /// Removes the message together with its send and receive packs.
            /// </summary>
            protected void DeleteMessage(long MessageID)
            {
                SQLReceivePack.Delete.Where(SQL.Param(nameof(ReceivePack.MessageID)).Equal(MessageID)).Execute();
                SQLSendPack.Delete.Where(SQL.Param(nameof(SendPack.MessageID)).Equal(MessageID)).Execute();
                SQLMessage.Delete.Where(SQL.Param(nameof(Message.ID)).Equal(MessageID)).Execute();
            }
            /// <summary>
            /// Splits the data into ceiling(length / PackSize) packs, all with Timestamp
            /// long.MaxValue so none is sent before the message starts. Pack 0 is always written,
            /// so an empty message still has one empty pack. Example: 2500 bytes at PackSize 1000
            /// gives packs 0, 1 and 2.
            /// </summary>
            protected void StoreSendPack(long MessageID, IEnumerable<byte> Data, long PackSize = 0)
            {
                if (PackSize == 0) PackSize = RSAAESPlainPackSize;
                long SendOncePackNum = Data.Count() / PackSize + (Data.Count() % PackSize == 0 ? 0 : 1);
                SQLSendPack.Insert(new SendPack(MessageID, 0, Data.Sub(0, (int)PackSize).ToArray(), long.MaxValue)).Execute();
                for (int k = 1; k < SendOncePackNum; k++)
                    SQLSendPack.Insert(new SendPack(MessageID, k, Data.Sub((int)(PackSize * k), (int)(PackSize * (k + 1))).ToArray(), long.MaxValue)).Execute();
            }
            /// <summary>
            /// Picks a random negative ID and stores it before the reply arrives. The server
            /// encrypts its answer with the key from this negative ID, and Receive decrypts with
            /// the stored ClientID. AcceptClientData goes along for the server's AcceptClient
            /// check.
            /// </summary>
            protected void SendRequestClientID()
            {
                var clientID = -Random.NextLong(0, long.MaxValue) - 1;
                OnSend(Rsaaes.Encode(clientID, AcceptClientData()));
                SQLClientInfo.Update().Set(nameof(ClientInfo.ID), clientID).Execute();
                LastTrySendTimestamp = NewTimestamp;
            }
            /// <summary>
            /// Sends at most one pack per call. First, any pack whose last send is older than
            /// MessageTimeoutMileseconds is sent again. Otherwise, if fewer than MessageMaxCount
            /// messages are active, the oldest queued message starts with its pack 0.
            /// </summary>
            protected void SendSendPack()
            {
                var a = NewTimestamp - MessageTimeoutMileseconds;
                var t = SQLSendPack.Select.Where(SQL.Param(nameof(SendPack.Timestamp)).LessOrEqualThan(a)).Limit(1).Execute(nameof(SendPack.MessageID), nameof(SendPack.ID), nameof(SendPack.Data));
                foreach (var v in t)
                {
                    // A resent pack carries its stored pack ID, so a resent pack 0 goes out with
                    // ID 0 rather than the negative count used on its first send.
                    OnSend(Rsaaes.Encode(ClientID, v.MessageID.ToByte().Combine(v.ID.ToByte()).Combine(v.Data)));
                    SQLSendPack.Update(new SendPack(v.MessageID, v.ID, null, NewTimestamp)).Execute();
                    LastTrySendTimestamp = NewTimestamp;
                    return;
                }
                // Every message with PackCount other than 0 is active, including those collecting
                // a reply.
                if (SQLMessage.Select.Where(SQL.Param(nameof(Message.PackCount)).NotEqual(0)).ExecuteCount() >= MessageMaxCount) return;
                var u = SQLMessage.Select.Where(SQL.Param(nameof(Message.PackCount)).Equal(0)).OrderBy(nameof(Message.Timestamp)).Asc.Limit(1).Execute(nameof(Message.ID));
                foreach (var sp in u)
                {
                    SQLSendPack.Update().Set(nameof(SendPack.Timestamp), NewTimestamp).Where(SQL.Param(nameof(SendPack.MessageID)).Equal(sp.ID).And.Param(nameof(SendPack.ID)).Equal(0)).Execute();
                    var n = SQLSendPack.Select.Where(SQL.Param(nameof(SendPack.MessageID)).Equal(sp.ID)).ExecuteCount();
                    // PackCount 1 means pack 0 is out and not yet acknowledged.
                    SetPackCount(sp.ID, 1);
                    var data = SQLSendPack.Select.Where(SQL.Param(nameof(SendPack.MessageID)).Equal(sp.ID).And.Param(nameof(SendPack.ID)).Equal(0)).ExecuteScalar<byte[]>(nameof(SendPack.Data));
                    // The first pack's header is the MessageID and minus the pack count, so -1 is
                    // a single-pack message the server processes at once and -n opens an n-pack
                    // message.
                    OnSend(Rsaaes.Encode(ClientID, sp.ID.ToByte().Combine((-n).ToByte()).Combine(data)));
                    LastTrySendTimestamp = NewTimestamp;
                    return;
                }
            }
            /// <summary>
            /// Fetching reply packs comes before sending. A reply pack that is due is requested
            /// with the negative MessageID and its pack ID, and SendSendPack runs only when none is
            /// due. Nothing is sent if the last send was less than MessageSendIntervalMileseconds
            /// ago.
            /// </summary>
            protected void SendStoredMessages()
            {
                if (NewTimestamp - LastTrySendTimestamp < MessageSendIntervalMileseconds) return;
                var a = NewTimestamp - MessageTimeoutMileseconds;
                var c = SQLReceivePack.Select.Where(SQL.Param(nameof(ReceivePack.Timestamp)).LessOrEqualThan(a)).Limit(1).Execute(nameof(ReceivePack.MessageID), nameof(ReceivePack.ID));
                foreach (var v in c)
                {
                    OnSend(Rsaaes.Encode(ClientID, (-v.MessageID).ToByte().Combine(v.ID.ToByte())));
                    // The request time is stored so the pack is asked for again only after
                    // MessageTimeoutMileseconds without an answer.
                    SQLReceivePack.Update(new ReceivePack(v.MessageID, v.ID, null, NewTimestamp)).Execute();
                    LastTrySendTimestamp = NewTimestamp;
                    return;
                }
                SendSendPack();
            }
            /// <summary>
            /// Works through the stages in order: with no public key it asks for one, with no
            /// positive ClientID it registers, and only then does it send message traffic. Each
            /// setup request is repeated at most once per MessageTimeoutMileseconds.
            /// </summary>
            protected void TrySend()
            {
                if (Rsaaes.RSA == null)//没PubKeyRSA，向服务器请求PubKeyRSA
                {
                    if (NewTimestamp - LastTrySendTimestamp < MessageTimeoutMileseconds) return;
                    OnSend(Rsaaes.Encode(0, null));
                    LastTrySendTimestamp = NewTimestamp;
                }
                else if (ClientID <= 0)//有PubKeyRSA，但没ClientID，等待分配ClientID
                {
                    if (NewTimestamp - LastTrySendTimestamp < MessageTimeoutMileseconds) return;
                    SendRequestClientID();
                }
                else// 有PubKeyRSA，有ClientID则验证了ClientID。操作Message。
                    SendStoredMessages();
            }
            /// <summary>
            /// Used by Send: it makes no setup requests and does nothing until the client is
            /// registered, leaving setup to the background loop.
            /// </summary>
            protected void TrySendStoredMessages()
            {
                if (Rsaaes.RSA == null) return;
                if (ClientID <= 0) return ;
                SendStoredMessages();
            }
            /// <summary>
            /// Time of the last request sent, shared by the loop and by the rate checks in TrySend
            /// and SendStoredMessages.
            /// </summary>
            protected long LastTrySendTimestamp = 0;
            /// <summary>
            /// Queues the data as a new message with PackCount 0 and the current time, which orders
            /// queued messages oldest first, then tries to send at once.
            /// </summary>
            public void Send(IEnumerable<byte> Data)
            {
                lock (this)
                {
                    var NewID = NewMessageID;
                    SQLMessage.Insert(new Message(NewID, 0, NewTimestamp)).Execute();
                    StoreSendPack(NewID, Data);
                    TrySendStoredMessages();
                }
            }
            /// <summary>
            /// Reads one reply according to the client's current stage; exceptions, including
            /// failed decryption, are logged and the reply is dropped.
            /// </summary>
            public void Receive(IEnumerable<byte> Ciphertext)
            {
                try
                {
                    lock (this)
                    {
                        // With ClientID 0 the only request sent was for the public key, so this
                        // reply is the key encrypted with DefaultAES; registration is requested
                        // right away.
                        if (ClientID == 0)
                        {
                            Rsaaes.RSA = new Crypto.RSAPublic(Rsaaes.DefaultAES.Decode(Ciphertext));
                            SendRequestClientID();
                            return;
                        }
                        var id8 = ClientID.ToByte();
                        var AES = new Crypto.AESDynamic(id8, id8);
                        var Plaintext = AES.Decode(Ciphertext);
                        // A negative ClientID means this is the registration answer: the new
                        // ClientID, MessageMaxCount, PackMaxCount and the server's PackMaxSize,
                        // from which the payload per pack is computed as in the constructor.
                        if (ClientID < 0)
                        {
                            var a = Plaintext.Sub(24, 32).FromByte<long>();
                            long RSAAESPlainPackSize = Rsaaes.RSA.PlaintextByteSize + a - Rsaaes.RSA.CiphertextByteSize - (a - Rsaaes.RSA.CiphertextByteSize) % Crypto.AES.BlockSize - 24;
                            UpdateClientInfo(Plaintext.Sub(0, 8).FromByte<long>(), Plaintext.Sub(8, 16).FromByte<long>(), Plaintext.Sub(16, 24).FromByte<long>(), RSAAESPlainPackSize);
                            SendStoredMessages();
                            return;
                        }
                        var reqClientID = Plaintext.Sub(0, 8).FromByte<long>();
                        // A leading 0 means the server does not know this client. Resetting the ID
                        // to 0 keeps the public key, and TrySend then registers again.
                        if(reqClientID==0)
                        {
                            var cl= clientInfo;
                            cl.ID = 0;
                            SQLClientInfo.Delete.Insert(cl).Execute();
                            return;
                        }
                        var PackID = Plaintext.Sub(8, 16).FromByte<long>();
                        // A positive leading long is the MessageID of an acknowledgment for a pack
                        // this client sent.
                        if (reqClientID > 0)
                        {
                            // -1 means the server no longer has the message. A message collecting
                            // a reply is failed, one still being sent restarts under a new ID, a
                            // queued one is left alone, and an unknown one is ignored.
                            if (PackID == -1)
                            {
                                if (SQLMessage.Select.Where(SQL.Param(nameof(Message.ID)).Equal(reqClientID)).ExecuteCount() == 0) return;
                                long p = PackCount(reqClientID);
                                if (p < 0) FailOnReceive(reqClientID);
                                else
                                    //p==0接收成功
                                    if (p > 0) RenewMessage(reqClientID);
                                SendStoredMessages();
                                return;
                            }
                            // -2 answers a repeated first pack and counts as the acknowledgment of
                            // pack 0.
                            if (PackID == -2) PackID = 0;
                            if (PackID >= 0)
                            {
                                SQLSendPack.Update().Set(nameof(SendPack.Timestamp), long.MaxValue).Where(SQL.Param(nameof(SendPack.MessageID)).Equal(reqClientID).And.Param(nameof(SendPack.ID)).Equal(PackID)).Execute();
                                // Once pack 0 is acknowledged, every other pack gets Timestamp 0,
                                // so SendSendPack sends them one per call as overdue, and
                                // PackCount becomes 2.
                                if (PackID == 0)
                                {
                                    SQLSendPack.Update().Set(nameof(SendPack.Timestamp), 0).Where(SQL.Param(nameof(SendPack.MessageID)).Equal(reqClientID).And.Param(nameof(SendPack.ID)).NotEqual(0)).Execute();
                                    SetPackCount(reqClientID, 2);
                                }
                                SendStoredMessages();
                                return;
                            }
                            return;
                        }
                        // packID holds the bytes after the two header longs, the payload of a
                        // reply pack.
                        var packID = Plaintext.Sub(16);
                        // A negative leading long marks a reply pack for the message whose ID is
                        // its negation.
                        if (reqClientID < 0)
                        {
                            reqClientID = -reqClientID;
                            // A count of 0 is the reply the server stores when processing times
                            // out; it is ignored.
                            if (PackID == 0) return;
                            // Pack 0 of an n-pack reply (header -n) is stored as arrived, and
                            // empty rows with Timestamp 0 are made for packs 1 to n-1 so
                            // SendStoredMessages fetches them. Resending stops for all send packs,
                            // and PackCount becomes -(n-1); for n = 3 that is -2. A message with
                            // PackCount 0, unknown or not started, ignores the pack.
                            if (PackID < -1)
                            {
                                if (PackCount(reqClientID) != 0)
                                {
                                    PackID = -PackID;
                                    SQLReceivePack.Delete.Insert(new ReceivePack(reqClientID, 0, packID.ToArray(), long.MaxValue)).Execute();
                                    for (int i = 1; i < PackID; i++) SQLReceivePack.Insert(new ReceivePack(reqClientID, i, new byte[0], 0)).Execute();
                                    SQLSendPack.Update().Set(nameof(SendPack.Timestamp), long.MaxValue).Where(SQL.Param(nameof(SendPack.MessageID)).Equal(reqClientID)).Execute();
                                    SetPackCount(reqClientID, -PackID + 1);
                                }
                                return;
                            }
                            IEnumerable<byte> Data = null;
                            // Header -1 carries a whole reply in one pack.
                            if (PackID == -1) Data = packID;
                            else if (SQLReceivePack.Select.Where(SQL.Equal(new ReceivePack(reqClientID, PackID, null, 0), null).And.Param(nameof(ReceivePack.Timestamp)).NotEqual(long.MaxValue)).ExecuteCount() > 0)
                            {
                                // Only a pack with a waiting row that has not yet arrived is
                                // stored, so duplicates and unknown IDs are ignored.
                                SQLReceivePack.Update(new ReceivePack(reqClientID, PackID, packID.ToArray(), long.MaxValue)).Execute();
                                var p = PackCount(reqClientID);
                                // PackCount climbs toward -1 with each new pack. Finding -1 here
                                // means this was the last missing pack, so the packs are joined in
                                // ID order.
                                if (p != -1) { SetPackCount(reqClientID, p + 1); return; }
                                var x = SQLReceivePack.Select.Where(SQL.Param(nameof(ReceivePack.MessageID)).Equal(reqClientID))
                                    .OrderBy(nameof(ReceivePack.ID)).Asc.Execute(nameof(ReceivePack.Data));
                                Data = new byte[0];
                                foreach (var v in x)
                                    Data = Data.Combine(v.Data);
                            }
                            // After a complete reply the message is removed before the next send
                            // is tried, which frees a slot under MessageMaxCount.
                            if (Data != null)
                            {
                                try
                                {
                                    OnReceive?.Invoke(Data);
                                }
                                catch (Exception e)
                                {
                                    Debug.WriteLine(e);
                                }
                                DeleteMessage(reqClientID);
                                SendStoredMessages();
                            }
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                    return;
                }
            }
            /// <summary>
            /// Stops the send loop after its current wait; stored messages stay in the tables.
            /// </summary>
            public void Dispose()
            {
                Disposed = true;
            }
            /// <summary>
            /// Client-side encryption matching the server's RSAAES.Decode; RSA stays null until the
            /// public key arrives.
            /// </summary>
            public class RSAAES
            {
                public Crypto.RSAPublic RSA;
                public Crypto.AES DefaultAES;
                public RSAAES(Crypto.RSAPublic RSA = null, Crypto.AES DefaultAES = null)
                {
                    this.RSA = RSA;
                    this.DefaultAES = DefaultAES ?? new Crypto.AESDynamic("zaldarel");
                }
                /// <summary>
                /// ClientID 0 makes a key request, the long 0 under DefaultAES. Otherwise the 8 ID
                /// bytes and as much plaintext as fits go into one RSA block: with
                /// PlaintextByteSize P, the first P - 8 plaintext bytes. Any rest follows,
                /// encrypted with the AES key built from the ID bytes.
                /// </summary>
                public IEnumerable<byte> Encode(long ClientID = 0, IEnumerable<byte> Plaintext = null)
                {
                    if (ClientID == 0) return Crypto.Encode<long>(DefaultAES, 0L);
                    var id8 = ClientID.ToByte();
                    var AES = new Crypto.AESDynamic(id8, id8);
                    var RSAOnceMax = RSA.PlaintextByteSize - 8;
                    if (Plaintext == null) return RSA.Encode(id8);
                    else if (Plaintext.Count() <= RSAOnceMax)
                        return RSA.Encode(id8.Combine(Plaintext));
                    else
                        return RSA.Encode(id8.Combine(Plaintext.Sub(0, RSAOnceMax))).Combine(AES.Encode(Plaintext.Sub(RSAOnceMax)));
                }
                /// <summary>
                /// Decrypts a reply with DefaultAES for ClientID 0, or with the key built from the
                /// ID otherwise; a failure gives null.
                /// </summary>
                public IEnumerable<byte> Decode(long ClientID, IEnumerable<byte> Ciphertext)
                {
                    try
                    {
                        if (ClientID == 0) return DefaultAES.Decode(Ciphertext);
                        var id8 = ClientID.ToByte();
                        var AES = new Crypto.AESDynamic(id8, id8);
                        return AES.Decode(Ciphertext);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e);
                        return null;
                    }
                }
            }
        }
    }
}
