/*
 * Displays a score in a fixed pattern and keeps the formatted string, so a value set before Start
 * is still shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.UI
{
    public class ScoreIndicator : MonoBehaviour
    {
        Text text;

        string scoreStr;
        public int Score { set { scoreStr = string.Format("{0} :pIÝⱶH", value); if (text) text.text = scoreStr; } }

        void Start()
        {
            text = GetComponentInChildren<Text>();
            text.text = scoreStr;
        }

        void Update()
        {
        }
    }
}
