/*
 * Keeps target disabled from Awake, then after a random wait between minDelay and maxDelay, 0 to 1
 * seconds by default, enables both target and this component.
 */
using System.Collections;
using UnityEngine;

namespace KidsApp.Core.Maze
{
    public class EnableAfterDelay : MonoBehaviour
    {
        public float minDelay;
        public float maxDelay = 1;
        public Behaviour target;

        void Awake()
        {
            target.enabled = false;
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            enabled = true;
            target.enabled = true;
        }
    }
}
