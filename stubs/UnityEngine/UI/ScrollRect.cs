// Plain stand-in for the Unity engine, written from the game's calls.

namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        // 1 is the top of the content, 0 the bottom.
        public float verticalNormalizedPosition = 1;
    }
}
