/*
 * Keeps the screen awake and waits delaly seconds. It then calls Selectable.LockClick and loads
 * the scene at build index 1.
 */
using Sh.Tools;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KidsApp.UI
{
    public class Splashscreen : MonoBehaviour
    {
        public float delaly = 3f;

        IEnumerator Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            yield return new WaitForSeconds(delaly);
            Selectable.LockClick();
            SceneManager.LoadScene(1);
        }

        void Update()
        {
        }

    }
}
