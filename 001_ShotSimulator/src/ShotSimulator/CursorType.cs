namespace ShotSimulator
{
    /// <summary>
    /// Cursor sprite CursorUIView shows: the UI arrow, the drill's default crosshair or the sniper
    /// scope. Drill assets store it by name.
    /// </summary>
    public enum CursorType
    {
        UICursor, DefaultCursor, SnipeCursor
    }
}
