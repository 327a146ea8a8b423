/// <summary>
/// An item view of a CustomSV list that shows data of type T.
/// </summary>
public interface IItemBase<T>
{
}
