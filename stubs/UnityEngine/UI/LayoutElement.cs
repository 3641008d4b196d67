// Plain stand-in for the Unity engine, written from the game's calls.

namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
        public float minHeight = -1;
        public float preferredWidth = -1;
    }
}
