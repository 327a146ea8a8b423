/// <summary>
/// A shop item. name and detail hold a TextAutoLanguage text id at [0], then its format arguments.
/// </summary>
public class PropConfig
{
    public int id;
    public int type;
    public int iconID;
    public string[] name;
    public string[] detail;
    /// <summary>
    /// The price in diamonds.
    /// </summary>
    public int diamond;
}
