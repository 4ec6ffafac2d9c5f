// Stand-in for UnityEngine's small enums: KeyCode, TextAnchor, SystemLanguage, Space.
namespace UnityEngine
{
    /// <summary>
    /// Only a subset of Unity's key codes, with Unity's numeric values.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum SystemLanguage
    {
        Belarusian = 3, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Polish = 27, Portuguese = 28,
        Russian = 30, Spanish = 34, Ukrainian = 38, Unknown = 42, Kazakh = 100
    }

    public enum Space { World, Self }
}
