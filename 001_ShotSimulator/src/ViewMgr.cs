using VelnoVel;

/// <summary>
/// The view root of the Home scene's pages: ViewManager's pages and ViewManager2's both go under
/// its child "0" (the infrared positioning view under "1").
/// </summary>
public class ViewMgr : ViewManager<ViewMgr>
{
}
