/*
 * Five internal LitJson condition values, from InArray through Value, numbered 0 to 4.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
