/// <summary>
/// Game type ids, as GameMgr.gameType and the online matchGameType carry them. The PK titles are
/// the online match types 9 to 12: archery, rabbit, pheasant and wolf, in the order of their
/// "tip_pk_gametype_1".."4" names.
/// </summary>
public enum GameType
{
    TimeLimitGame = 1,
    timeAttack = 9,
    markXSec = 10,
    MarkXShotPerRoundXTimes = 11,
    hit20 = 12
}
