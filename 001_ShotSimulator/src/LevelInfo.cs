/*
 * Serializable record for one level entry: display name, icon, text id, language type and game
 * type, set by the constructor; startGameType defaults to -1.
 */
using UnityEngine;

[System.Serializable]
public class LevelInfo
{
    public int startGameType = -1;

    // 关卡名称
    public string Name;

    // 图标资源
    public Sprite Icon;

    public string textId;

    public int languageType;// 0 1 2

    // 构造函数
    public LevelInfo(string name, string textId, Sprite icon,int languageType, int gameType)
    {
        Name = name;
        this.textId = textId;
        Icon = icon;
        this.languageType = languageType;
        this.startGameType = gameType;
    }
}
