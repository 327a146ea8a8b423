/*
 * Records log messages as rows of a table keyed by a millisecond UTC timestamp, turning non-string
 * values into JSON first. Writes are serialized by locking on the table. The static constructor
 * writes a start marker the first time the class is used.
 */
using System;
using System.Diagnostics;
using static SQL;

namespace zaldarel
{
    public class Log
    {
        public static Action<string> Func = Console.WriteLine;
        [PrimaryKey]
        public long Timestamp { get; protected set; } = 0;
        public string log { get; protected set; } = null;
        public Log() { }
        public Log(long Timestamp, string Log) { this.Timestamp = Timestamp; this.log = Log; }

        public static readonly Table<Log> SQLLog = null;
        static Log() { Write("Log:Start"); }
        public static void Write<T>(T log) => Write(log.ToJson());
        public static void Write(string log)
        {
            // When no table is set, Write returns without recording or printing anything.
            if (SQLLog == null) return;
            lock (SQLLog)
            {
                Debug.Write("o0Log:");
                // A failed insert or prune goes to debug output instead of reaching the caller, so
                // logging never throws.
                try
                {
                    SQLLog.Insert(new Log(DateTime.UtcNow.ToTimestampMilliseconds(), log)).Execute();
                    // Pruning is tried only after the table's ExecuteCount passes 101000. The
                    // delete is built from the Timestamp column and the limit 100000.
                    if (SQLLog.ExecuteCount > 101000) SQLLog.Delete.MoreThan(nameof(Timestamp), 100000).Execute();
                    Debug.WriteLine(log);
                }
                catch (Exception e) { Debug.WriteLine(e); };
            }
        }
    }
}
