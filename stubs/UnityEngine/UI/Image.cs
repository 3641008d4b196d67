// Plain stand-in for the Unity engine, written from the game's calls.

using System.Globalization;

namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;

        internal override string Look()
        {
            if (color.a == 0) return null;
            var look = "image " + (sprite ? sprite.name : "none");
            if (fillAmount < 1) look += " filled " + fillAmount.ToString("0.##", CultureInfo.InvariantCulture);
            return look;
        }
    }
}
