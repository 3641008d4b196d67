// Plain stand-in for the Unity engine, written from the game's calls.

using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = Color.white,
            disabledColor = Color.white,
        };

        public bool IsInteractable()
        {
            // Only this field counts here; Unity also requires every enclosing CanvasGroup to
            // allow interaction.
            return interactable;
        }

        internal override string Look()
        {
            var tint = IsInteractable() ? colors.normalColor : colors.disabledColor;
            return (IsInteractable() ? "button, interactable" : "button, not interactable") + (tint != Color.white ? ", tinted " + tint : "");
        }
    }
}
