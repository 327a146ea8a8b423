/// <summary>
/// SQLite database held in memory for as long as this object lives.
/// </summary>
public class SQLiteInMemory : SQLite
{
    public SQLiteInMemory() : base(":memory:") { }
}
