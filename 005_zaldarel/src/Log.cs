using System;
using System.Diagnostics;
using static SQL;

namespace zaldarel
{
    public class Log
    {
        /// <summary>
        /// Func is not used by Write; output goes to the debug listener and the table.
        /// </summary>
        public static Action<string> Func = Console.WriteLine;
        [PrimaryKey]
        public long Timestamp { get; protected set; } = 0;
        public string log { get; protected set; } = null;
        public Log() { }
        public Log(long Timestamp, string Log) { this.Timestamp = Timestamp; this.log = Log; }

        public static readonly Table<Log> SQLLog = new SQLiteInMemory().GetTable<Log>();
        static Log() { Write("Log:Start"); }
        public static void Write<T>(T log) => Write(log.ToJson());
        public static void Write(string log)
        {
            // SQLLog is an in-memory table, set before the static constructor writes the start
            // message.
            if (SQLLog == null) return;
            lock (SQLLog)
            {
                Debug.Write("o0Log:");
                try
                {
                    // Timestamp is the key: a write in the millisecond of the last one takes the next.
                    SQLLog.Insert(new Log(Math.Max(DateTime.UtcNow.ToTimestampMilliseconds(), SQLLog.Select.OrderBy(nameof(Timestamp)).Desc.Limit(1).ExecuteScalar<long>(nameof(Timestamp)) + 1), log)).Execute();
                    // Once the table holds over 101000 rows, all but the newest 100000 are pruned,
                    // keeping the table bounded.
                    if (SQLLog.ExecuteCount > 101000) SQLLog.Delete.MoreThan(nameof(Timestamp), 100000).Execute();
                    Debug.WriteLine(log);
                }
                catch (Exception e) { Debug.WriteLine(e); };
            }
        }
    }
}
