/*
 * Component whose Update only returns early while the game is paused and otherwise does nothing.
 */
using UnityEngine;

namespace KidsApp.Core
{
    public class InputController : MonoBehaviour
    {
        void Start()
        {
        }

        void OnDestroy()
        {
        }

        void Update()
        {
            if (GameManager.Current.IsGamePaused)
            {
                return;
            }
        }
    }
}
