/*
 * Keeps the object's Rigidbody2D kinematic from Awake onward, until OnDie switches it to dynamic
 * and lets physics move it.
 */
using System;
using UnityEngine;

namespace KidsApp.Core
{
    public class LooseObject : MonoBehaviour
    {
        [NonSerialized]
        public Rigidbody2D rigid;

        void Awake()
        {
            rigid = GetComponent<Rigidbody2D>();
            rigid.isKinematic = true;
        }

        void Start()
        {
            rigid.isKinematic = true;
        }

        void Update()
        {
        }

        void OnDie(string hitterTag)
        {
            rigid.isKinematic = false;
        }
    }
}
