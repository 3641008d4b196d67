/*
 * Gives approve or disapprove feedback for one player character and detects when every body part
 * is dressed. Approve and Disapprove lock clicks, play a sound and set an animator trigger. The
 * matching AnimCompleted methods unlock clicks again.
 */
using System;
using UnityEngine;
using Sh.Tools;

namespace KidsApp.Core.ClothStore
{
    [RequireComponent(typeof(Animator))]
    public class ClothStorePlayer : MonoBehaviour
    {
        // Editor Settings
        public Regal[] regals;
        public BodyPart[] bodyParts;
        public AudioClip sfxApprove;
        public AudioClip sfxDisapprove;
        public AudioSource audioSource;
        Animator anim;

        // Events
        public event Action<ClothStorePlayer> onWearingCompleted;


        void Start()
        {
            anim = GetComponent<Animator>();

            // The subscription is made in Start, so a wear that happens before this player starts
            // is not seen.
            foreach (var bodyPart in bodyParts)
                bodyPart.onWore += part => OnBodyPartWorn(part);
        }

        public void Approve()
        {
            Selectable.LockClick();
            audioSource.clip = sfxApprove;
            audioSource.Play();
            anim.SetTrigger("Approve");
        }

        public void Disapprove()
        {
            Selectable.LockClick();
            audioSource.clip = sfxDisapprove;
            audioSource.Play();
            anim.SetTrigger("Disapprove");
        }

        public void OnApproveAnimCompleted()
        {
            Selectable.UnlockClick();
        }

        public void OnDisapproveAnimCompleted()
        {
            Selectable.UnlockClick();
        }

        void OnBodyPartWorn(BodyPart part)
        {
            var wearingCompleted = true;
            // Completion needs every body part to hold a cloth variety. For example, with three
            // parts the third Wear raises onWearingCompleted, and each later Wear raises it again
            // because all parts stay filled.
            foreach (var p in bodyParts)
                if (p.currentClothVariety == null)
                {
                    wearingCompleted = false;
                    break;
                }

            if (wearingCompleted)
                OnWearingCompleted();
        }

        void OnWearingCompleted()
        {
            onWearingCompleted?.Invoke(this);
        }
    }
}
