/// <summary>
/// Named only by HomeView.cs's using static line; nothing is taken from it.
/// </summary>
public static class HomeView_AddLevelGridPanel
{
}
