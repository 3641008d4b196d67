using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.UI
{
    /// <summary>
    /// Shows Value out of maxValue as the fill of the Image on this object.
    /// </summary>
    public class Bar : MonoBehaviour
    {
        public float maxValue = 1;

        /// <summary>
        /// maxValue must be set first, since the fill is computed when Value is set.
        /// </summary>
        public float Value { set { GetComponent<Image>().fillAmount = Mathf.Clamp01(value / maxValue); } }
    }
}
