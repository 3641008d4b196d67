// Plain stand-in for the Unity engine, written from the game's calls.

using System.Globalization;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        [System.Serializable]
        public class SliderEvent : UnityEngine.Events.UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Plain fields: changing a bound doesn't re-clamp value, unlike Unity's bound setters.
        /// </summary>
        public float minValue = 0;
        public float maxValue = 1;
        [SerializeField] float current;

        // Kept between minValue and maxValue.
        public float value
        {
            get { return current; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        internal override string Look()
        {
            return "slider " + value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
