/*
 * A trigger pickup that tries to apply its effect by type while a Player-tagged collider overlaps
 * it. When that succeeds it spawns an optional effect, notifies the other components on its object
 * and destroys itself.
 */
using UnityEngine;

namespace KidsApp.Core
{
    public class Pickable : MonoBehaviour
    {
        public Type type;
        [Tooltip("Optional name which is used by some specific type like 'Gun'")]
        public string pickableName;
        [Tooltip("'value' has higher priority")]
        public float value;
        [Range(-1, 1), Tooltip("'normaliazedValue' has lower priority")]
        public float normaliazedValue;
        [Tooltip("The Vfx will be played if it's picked up")]
        public GameObject vfxPickUp;

        public enum Type
        {
            Health,
            Shield,
            Ammo,
            Gun,
            Key
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// OnTriggerStay2D runs every physics step during the overlap, so a pickup that
        /// ApplyPickable refuses is retried until the player leaves.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                // hc is null if the Player object has no HumanController, and it is passed on as
                // it is.
                var hc = other.gameObject.GetComponent<HumanController>();

                if (ApplyPickable(hc))
                {
                    if (vfxPickUp != null)
                    {
                        var vfx = Instantiate(vfxPickUp, transform.position, Quaternion.identity);
                        // If the spawned effect has a sound player, its volume is set from the
                        // stored SFX setting.
                        var sfxPlayer = vfx.GetComponent<Sh.Tools.SoundEffectPlayer>();

                        if (sfxPlayer)
                            sfxPlayer.masterVolume = Sh.Tools.StoreManager.FIELD_AUDIO_SFX.Value;
                    }
                    // Sends OnPickup to the components on this object, with this Pickable as the
                    // argument, before the object goes away.
                    SendMessage("OnPickup", this, SendMessageOptions.DontRequireReceiver);
                    Destroy(gameObject);
                    // Destroy waits for the frame's end; turning the trigger off stops a later physics
                    // step of this frame from picking it up again.
                    GetComponent<Collider2D>().enabled = false;
                }
            }
        }


        /// <summary>
        /// Dispatches on type; any value outside the switch yields false, so the pickup stays.
        /// </summary>
        bool ApplyPickable(HumanController human)
        {
            switch (type)
            {
                case Type.Health:
                    return ApplyHealth(human);
                case Type.Shield:
                    return ApplyShield(human);
                case Type.Ammo:
                    return ApplyAmmo(human);
                case Type.Gun:
                    return ApplyGun(human);
                case Type.Key:
                    return ApplyKey(human);
            }

            return false;
        }

        bool ApplyHealth(HumanController human)
        {
            return true;
        }

        bool ApplyShield(HumanController human)
        {
            return true;
        }

        bool ApplyAmmo(HumanController human)
        {
            return true;
        }

        bool ApplyGun(HumanController human)
        {
            return true;
        }

        bool ApplyKey(HumanController human)
        {
            return true;
        }
    }
}
