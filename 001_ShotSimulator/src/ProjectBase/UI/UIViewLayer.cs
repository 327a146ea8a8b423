/*
 * Six UI view layers, None through Debug, numbered 0 to 5 in order.
 */
namespace ProjectBase.UI
{
    public enum UIViewLayer
    {
        None, BackGround, Base, Popup, Top, Debug,
    }
}
