using Microsoft.Data.Sqlite;

/// <summary>
/// SQL over an SQLite database file (Microsoft.Data.Sqlite).
/// </summary>
public class SQLite : SQL
{
    public SQLite(string DataSource) : base(new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DataSource }.ToString())) { }
}
