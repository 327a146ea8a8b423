/// <summary>
/// A view that the back key (MenuBackController) can close.
/// </summary>
public interface MenuBackInterface
{
    /// <summary>
    /// Handles one back press; true means the view is closed and leaves the back stack.
    /// </summary>
    bool OnMenuBack();
}
