/*
 * Caches one GameInfo per game type, built on the first request. Its name key comes from a fixed
 * table and its icon texture is loaded from Resources once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Name key and icon of each game type, the icon loaded from Resources "Textures/GameIcon/" on
/// first use.
/// </summary>
public class TextureMgr
{
    public static readonly TextureMgr ins = new TextureMgr();

    private static readonly Dictionary<int, string> GameTextIds = new Dictionary<int, string>()
    {
        { 1, ScoreType.OlynpicArchery },
        { 3, ScoreType.HareHunt },
        { 4, ScoreType.PheasuntHunt },
        { 5, ScoreType.WolfHunt },
        { 13, ScoreType.LevelDuckHunter },
        { 14, ScoreType.LevelWildAttack },
        { 15, ScoreType.FruitExpert },
        { 16, "MovingTarget" },
    };

    private readonly Dictionary<int, GameInfo> _gameInfos = new Dictionary<int, GameInfo>();

    public GameInfo GetGameInfos(int gameType)
    {
        if (!_gameInfos.TryGetValue(gameType, out GameInfo gameInfo))
        {
            gameInfo = new GameInfo();
            gameInfo.gameType = gameType;
            // A game type missing from GameTextIds throws KeyNotFoundException here, and nothing
            // is cached. For type 16 the path becomes Textures/GameIcon/MovingTarget_level.
            gameInfo.textId = GameTextIds[gameType];
            gameInfo.name = gameInfo.textId;
            gameInfo.path = "Textures/GameIcon/" + gameInfo.textId + "_level";
            // If no texture exists at the path, Resources.Load gives null, and that null is cached
            // without a retry.
            gameInfo.texture2D = Resources.Load<Texture2D>(gameInfo.path);
            _gameInfos[gameType] = gameInfo;
        }
        return gameInfo;
    }
}
