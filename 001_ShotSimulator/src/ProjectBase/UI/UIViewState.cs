/*
 * Three UI view states: Nonvisible (the zero default), Visible and Cache.
 */
namespace ProjectBase.UI
{
    public enum UIViewState
    {
        Nonvisible, Visible, Cache,
    }
}
