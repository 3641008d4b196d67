// Plain stand-in for the Unity engine, written from the game's calls.

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";

        internal override string Look()
        {
            if (string.IsNullOrEmpty(text)) return null;
            return "\"" + text + "\"";
        }
    }
}
