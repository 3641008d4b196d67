// Plain stand-in for the Unity engine, written from the game's calls.

namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture;

        internal override string Look()
        {
            if (!texture) return null;
            return "video " + texture.name;
        }
    }
}
