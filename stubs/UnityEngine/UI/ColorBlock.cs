// Plain stand-in for the Unity engine, written from the game's calls.

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color disabledColor;
    }
}
