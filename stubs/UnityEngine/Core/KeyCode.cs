// Stand-in for the Unity engine's KeyCode (UnityEngine): the keys the code reads, with Unity's numbers.
namespace UnityEngine
{
    /// <summary>
    /// Casting any other Unity key number gives an unnamed value here, whose ToString is just the
    /// number.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha7 = 55,
        Alpha8 = 56,
        A = 97,
        C = 99,
        D = 100,
        E = 101,
        Q = 113,
        R = 114,
        S = 115,
        W = 119,
        X = 120,
        Z = 122,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
    }
}
