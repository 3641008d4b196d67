// Plain stand-in for the Unity engine, written from the game's calls.

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;

        internal override string Look()
        {
            return alpha < 1 ? "alpha " + alpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : null;
        }
    }
}
