/*
 * Maps classes to tables over one DbConnection. GetTable reads the columns by reflection and
 * creates the table if it is absent. Select, Update and Delete objects then collect conditions and
 * options, and each Execute renders one statement. Condition text carries ? marks plus a value
 * list kept in the same order. Run rewrites each ? as @p1, @p2 and so on, and locks on the SQL
 * instance, so threads share the connection one command at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// Table mapper over a database connection. Each public property of a row class is a column and
/// [PrimaryKey] marks the key; the table is created on first use. Statements are built fluently,
/// and every value goes in as a parameter.
/// </summary>
public abstract class SQL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKey : Attribute { }

    protected readonly DbConnection Connection;
    protected SQL(DbConnection Connection)
    {
        this.Connection = Connection;
        // The constructor opens the connection, and nothing in this class closes it.
        Connection.Open();
    }
    /// <summary>
    /// Each call builds a new Table, which runs CREATE TABLE IF NOT EXISTS again.
    /// </summary>
    public Table<T> GetTable<T>() => new Table<T>(this);

    /// <summary>
    /// A condition such as <c>Param("A").Equal(1).And.Param("B").LessThan(2)</c>.
    /// </summary>
    public static Column Param(string Name) => new Condition().Param(Name);
    /// <summary>
    /// Rows whose named properties equal those of o. With Params null the properties of o that
    /// hold a non-default value are compared, so <c>Equal(new Pack(c, m, 0, null), null)</c>
    /// matches every pack of message m of client c.
    /// </summary>
    public static Condition Equal(object o, string[] Params)
    {
        var c = new Condition();
        // Columns are o's readable, writable, non-indexed public properties. With Params null, a
        // property holding null, 0, false or another default is skipped, so such values cannot be
        // matched this way. The first match starts the text and later ones join with AND. With no
        // match the condition stays empty, and Where then adds no WHERE clause, so every row
        // matches.
        foreach (var p in Columns(o.GetType()))
            if (Params == null ? !IsDefault(p.GetValue(o)) : Params.Contains(p.Name))
                (c.Text.Length == 0 ? c : c.And).Param(p.Name).Equal(p.GetValue(o));
        return c;
    }

    public class Condition
    {
        /// <summary>
        /// Text and Values must stay in step: the n-th ? in Text takes Values[n-1] in Run.
        /// </summary>
        internal string Text = "";
        internal readonly List<object> Values = new List<object>();
        internal Condition Add(string Text, params object[] Values)
        {
            this.Text += Text;
            this.Values.AddRange(Values);
            return this;
        }
        /// <summary>
        /// And only appends the joiner, so a Param must follow it.
        /// </summary>
        public Condition And => Add(" AND ");
        public Column Param(string Name) => new Column(this, Name);
    }
    public class Column
    {
        private readonly Condition Condition;
        private readonly string Name;
        internal Column(Condition Condition, string Name) { this.Condition = Condition; this.Name = Name; }
        /// <summary>
        /// The name is quoted and the value becomes a placeholder, e.g. Param("A").LessThan(2)
        /// appends "A" &lt; ? with the value 2.
        /// </summary>
        private Condition Compare(string Operator, object Value) => Condition.Add(Quote(Name) + Operator + "?", Value);
        public Condition Equal(object Value) => Compare(" = ", Value);
        public Condition NotEqual(object Value) => Compare(" <> ", Value);
        public Condition LessThan(object Value) => Compare(" < ", Value);
        public Condition MoreThan(object Value) => Compare(" > ", Value);
        public Condition LessOrEqualThan(object Value) => Compare(" <= ", Value);
        public Condition Between(object Min, object Max) => Condition.Add(Quote(Name) + " BETWEEN ? AND ?", Min, Max);
    }

    public class Table<T>
    {
        public SQL SQL { get; }
        internal readonly string Name = Quote(typeof(T).FullName);
        internal readonly PropertyInfo[] Columns = SQL.Columns(typeof(T)).ToArray();
        internal string[] Keys => Columns.Where(i => i.IsDefined(typeof(PrimaryKey))).Select(i => i.Name).ToArray();
        internal Table(SQL SQL)
        {
            this.SQL = SQL;
            var keys = Keys.Length == 0 ? "" : ", PRIMARY KEY (" + string.Join(", ", Keys.Select(Quote)) + ")";
            // Columns are declared INTEGER unless they are byte[], string, double or float, so
            // bools, enums and longs are INTEGER too.
            SQL.Run("CREATE TABLE IF NOT EXISTS " + Name + " (" + string.Join(", ", Columns.Select(i => Quote(i.Name) + " " + Affinity(i.PropertyType))) + keys + ")", null);
        }
        public Select<T> Select => new Select<T>(this);
        public Delete<T> Delete => new Delete<T>(this);
        public Update<T> Update() => new Update<T>(this);
        /// <summary>
        /// Sets the non-key properties of o that hold a non-default value on the row with o's key.
        /// </summary>
        public Update<T> Update(T o)
        {
            var u = Update();
            // Keys and default-valued properties are skipped, so this overload cannot reset a
            // value to its default. o's key values choose the row.
            foreach (var p in Columns.Where(i => !Keys.Contains(i.Name) && !IsDefault(i.GetValue(o)))) u.Set(p.Name, p.GetValue(o));
            return u.Where(Equal(o, Keys));
        }
        /// <summary>
        /// Nothing runs until Execute. The values are read from o at that moment, and every column,
        /// null included, is written.
        /// </summary>
        public Command Insert(T o) => new Command(() => SQL.Run("INSERT INTO " + Name + " (" + string.Join(", ", Columns.Select(i => Quote(i.Name)))
            + ") VALUES (" + string.Join(", ", Columns.Select(i => "?")) + ")", Columns.Select(i => i.GetValue(o)).ToList()));
        public long ExecuteCount => Select.ExecuteCount();
        internal T Row(string[] Names, object[] Values)
        {
            // GetUninitializedObject skips constructors and field initialisers. Only the returned
            // columns are set, and the others stay zero or null.
            var o = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            for (int i = 0; i < Names.Length; i++)
            {
                var p = Columns.First(c => c.Name == Names[i]);
                p.SetValue(o, FromDatabase(Values[i], p.PropertyType));
            }
            return o;
        }
        internal string Where(Condition Condition, List<object> Values)
        {
            if (Condition == null || Condition.Text.Length == 0) return "";
            Values.AddRange(Condition.Values);
            return " WHERE " + Condition.Text;
        }
    }
    public class Command
    {
        private readonly Action Action;
        internal Command(Action Action) { this.Action = Action; }
        public void Execute() => Action();
    }
    public class Select<T>
    {
        private readonly Table<T> Table;
        private Condition Condition;
        private string Order = "";
        private long? LimitCount, OffsetCount;
        internal Select(Table<T> Table) { this.Table = Table; }
        public Select<T> Where(Condition Condition) { this.Condition = Condition; return this; }
        public Select<T> WhereEqual(T o) => Where(Equal(o, null));
        /// <summary>
        /// OrderBy replaces any earlier order, while Asc and Desc append to it, so they must follow
        /// OrderBy.
        /// </summary>
        public Select<T> OrderBy(string Name) { Order = " ORDER BY " + Quote(Name); return this; }
        public Select<T> Asc { get { Order += " ASC"; return this; } }
        public Select<T> Desc { get { Order += " DESC"; return this; } }
        public Select<T> Limit(long Count) { LimitCount = Count; return this; }
        public Select<T> Offset(long Count) { OffsetCount = Count; return this; }
        private string Text(string Columns, List<object> Values)
        {
            var text = "SELECT " + Columns + " FROM " + Table.Name + Table.Where(Condition, Values) + Order;
            if (LimitCount == null && OffsetCount == null) return text;
            // When either limit or offset is set, both are emitted: a missing limit is sent as -1
            // and a missing offset as 0. They follow the condition's values, matching the ? order.
            Values.Add(LimitCount ?? -1);
            Values.Add(OffsetCount ?? 0);
            return text + " LIMIT ? OFFSET ?";
        }
        private List<object[]> Run(string Columns)
        {
            var values = new List<object>();
            return Table.SQL.Run(Text(Columns, values), values);
        }
        /// <summary>
        /// The rows, holding only the named columns (all when none is named); the others keep their
        /// default values.
        /// </summary>
        public IEnumerable<T> Execute(params string[] Columns)
        {
            if (Columns.Length == 0) Columns = Table.Columns.Select(i => i.Name).ToArray();
            // The rows are read into a list here, not during enumeration. Execute("Id") selects
            // only "Id", and Row sets only that property.
            return Run(string.Join(", ", Columns.Select(Quote))).Select(i => Table.Row(Columns, i)).ToList();
        }
        /// <summary>
        /// The column of the first row, or default when there is none.
        /// </summary>
        public TValue ExecuteScalar<TValue>(string Column)
        {
            var rows = Run(Quote(Column));
            // Only the first cell is used, and FromDatabase turns DBNull into default.
            return rows.Count == 0 ? default : (TValue)FromDatabase(rows[0][0], typeof(TValue));
        }
        public long ExecuteCount()
        {
            var values = new List<object>();
            // Counts the rows of the whole select, including its order, limit and offset, as a
            // subquery. The result is cast to long.
            return (long)Table.SQL.Run("SELECT COUNT(*) FROM (" + Text("1", values) + ")", values)[0][0];
        }
        /// <summary>
        /// Whether a row with o's primary key exists.
        /// </summary>
        public bool ExecuteContain(T o) => Where(Equal(o, Table.Keys)).ExecuteCount() > 0;
    }
    public class Update<T>
    {
        private readonly Table<T> Table;
        private readonly List<(string Name, object Value)> Sets = new List<(string, object)>();
        private Condition Condition;
        internal Update(Table<T> Table) { this.Table = Table; }
        public Update<T> Set(string Name, object Value) { Sets.Add((Name, Value)); return this; }
        public Update<T> Where(Condition Condition) { this.Condition = Condition; return this; }
        public void Execute()
        {
            // The SET values come first, and Where then appends the condition's values, matching
            // the left-to-right order of ? marks.
            var values = Sets.Select(i => i.Value).ToList();
            Table.SQL.Run("UPDATE " + Table.Name + " SET " + string.Join(", ", Sets.Select(i => Quote(i.Name) + " = ?")) + Table.Where(Condition, values), values);
        }
    }
    public class Delete<T>
    {
        private readonly Table<T> Table;
        private Condition Condition;
        internal Delete(Table<T> Table) { this.Table = Table; }
        public Delete<T> Where(Condition Condition) { this.Condition = Condition; return this; }
        /// <summary>
        /// Deletes the rows beyond the first Count in descending order of the column, so the Count
        /// largest stay.
        /// </summary>
        public Delete<T> MoreThan(string Name, long Count) => Where(new Condition().Add("rowid NOT IN (SELECT rowid FROM " + Table.Name + " ORDER BY " + Quote(Name) + " DESC LIMIT ?)", Count));
        /// <summary>
        /// Deletes, then inserts o: the table is replaced by o when no condition is given.
        /// </summary>
        public Command Insert(T o) => new Command(() => { lock (Table.SQL) { Execute(); Table.Insert(o).Execute(); } });
        public void Execute()
        {
            var values = new List<object>();
            Table.SQL.Run("DELETE FROM " + Table.Name + Table.Where(Condition, values), values);
        }
    }

    /// <summary>
    /// Runs the text, each ? taking the next value as a parameter, and returns the rows.
    /// </summary>
    internal List<object[]> Run(string Text, List<object> Values)
    {
        lock (this)
        {
            using (var command = Connection.CreateCommand())
            {
                // Every ? in the text, quoted or not, becomes a parameter, so "a = ? AND b = ?"
                // turns into "a = @p1 AND b = @p2". Values must hold at least that many items.
                var parts = Text.Split('?');
                command.CommandText = parts[0];
                for (int i = 1; i < parts.Length; i++)
                {
                    var p = command.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = Values[i - 1] ?? DBNull.Value;
                    command.Parameters.Add(p);
                    command.CommandText += p.ParameterName + parts[i];
                }
                var rows = new List<object[]>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                return rows;
            }
        }
    }

    /// <summary>
    /// Doubles embedded quotes, so a"b becomes "a""b".
    /// </summary>
    private static string Quote(string Name) => "\"" + Name.Replace("\"", "\"\"") + "\"";
    private static IEnumerable<PropertyInfo> Columns(Type Type)
        => Type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(i => i.CanRead && i.CanWrite && i.GetIndexParameters().Length == 0);
    /// <summary>
    /// A value type counts as default when it equals a new instance (0, false); a reference counts
    /// only when it is null.
    /// </summary>
    private static bool IsDefault(object o) => o == null || (o.GetType().IsValueType && o.Equals(Activator.CreateInstance(o.GetType())));
    private static string Affinity(Type Type)
        => Type == typeof(byte[]) ? "BLOB" : Type == typeof(string) ? "TEXT" : Type == typeof(double) || Type == typeof(float) ? "REAL" : "INTEGER";
    private static object FromDatabase(object o, Type Type)
    {
        if (o == null || o is DBNull) return Type.IsValueType ? Activator.CreateInstance(Type) : null;
        // Values already of the target type pass through unchanged. Others go through
        // Convert.ChangeType, with a Nullable target unwrapped, so a stored long fills an int or
        // int? property.
        return Type.IsInstanceOfType(o) ? o : Convert.ChangeType(o, Nullable.GetUnderlyingType(Type) ?? Type);
    }
}
