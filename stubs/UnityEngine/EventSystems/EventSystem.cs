// Plain stand-in for the Unity engine, written from the game's calls.

using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        // The first enabled EventSystem, or null when none is enabled.
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        void OnEnable()
        {
            enabledSystems.Add(this);
            current = enabledSystems[0];
        }

        void OnDisable()
        {
            enabledSystems.Remove(this);
            current = enabledSystems.Count > 0 ? enabledSystems[0] : null;
        }
    }
}
