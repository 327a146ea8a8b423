namespace zaldarel.Serialization
{
    /// <summary>
    /// Common base of the stored forms Serialize.IAsArray, IAsDictionary, IAsStringDictionary and
    /// IAsType, which Binary and Json tell apart by type.
    /// </summary>
    public interface ISerializeAs
    {
    }
}
