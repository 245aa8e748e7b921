// Stand-in for UnityEngine.KeyCode (Unity engine): key identifiers with Unity's numbers.
namespace UnityEngine
{
    /// <summary>The keys and mouse buttons the game and its host use.</summary>
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        A = 97, D = 100, S = 115, V = 118, W = 119,
        Delete = 127,
        LeftShift = 304,
        Mouse0 = 323
    }
}
