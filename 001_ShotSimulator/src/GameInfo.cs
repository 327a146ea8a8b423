/*
 * Plain mutable record holding several strings, a Unity texture and two integers, with no
 * behavior.
 */
using UnityEngine;

public class GameInfo
{
    public string name;
    public string path;
    public Texture2D texture2D;
    public string textId;
    public int languageType;
    public int gameType = -1;
}
