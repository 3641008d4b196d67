/*
 * Sets the Animator's Speed parameter to a random value between two adjustable bounds, picked
 * afresh on each ResetSpeed call.
 */
using UnityEngine;

namespace KidsApp.Core.Grocery
{
    public class CarController : MonoBehaviour
    {
        Animator anim;
        public float minSpeed = 0.5f;
        public float maxSpeed = 2.0f;
        // Use this for initialization
        void Start()
        {

            anim = GetComponent<Animator>();

        }

        public void ResetSpeed()
        {
            // Depends on Start having cached the Animator first; the float Range can return either
            // bound.
            anim.SetFloat("Speed", Random.Range(minSpeed, maxSpeed));
        }
    }
}
