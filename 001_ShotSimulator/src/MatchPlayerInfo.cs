/// <summary>
/// One player of a PK room as the match server sends it: the server's list is read into this
/// with its defaults.
/// </summary>
public class MatchPlayerInfo
{
    public int playerID;
    public int avatarID;
    public string avatarUrl;
    public string nickname;

    public MatchPlayerInfo(int playerID = 0, int avatarID = 0, string avatarUrl = null, string nickname = null)
    {
        this.playerID = playerID;
        this.avatarID = avatarID;
        this.avatarUrl = avatarUrl;
        this.nickname = nickname;
    }
}
