using Sh.Tools;
using System;
using UnityEngine;

namespace KidsApp.Core
{
    public class Explosive : MonoBehaviour
    {
        /// <summary>
        /// Specify an alternative source-position indicator (including rotation)
        /// from which the forces and damages are originated. If not provided, the
        /// current transform is used.
        /// </summary>
        public Transform alternativeOrigin;

        public LayerMask layer;

        /// <summary>
        /// Invoked right after an explosion has occurred. This can be used to
        /// invoke particle systems, animations and sounds.
        /// </summary>
        public EventHandler OnPostExplosion;

        public float force = 20f;
        public float outerRadius = 10f;
        public float innerRadius = 4f;
        public float maxDamage = 10f;

        private bool exploded;

        void Start()
        {
        }

        void FixedUpdate()
        {
            // Each call of Explode gives one blast on the next physics step; exploded is cleared
            // once it is applied.
            if(exploded)
            {
                var origin = DetermineOrigin();
                var hits = Physics2D.CircleCastAll(origin.position, outerRadius, Vector2.zero, 0f, layer);
                foreach (var hit in hits)
                {
                    var diff = hit.point - new Vector2(origin.position.x, origin.position.y); // vector from origin to hit
                    // For example, with outerRadius 10 and a hit 3 units away, dist is 7; a larger
                    // dist means a stronger effect.
                    var dist = outerRadius - diff.magnitude; // how far the hit lies inside the outer radius
                    if (dist < 0f)
                        continue; // we are out of range!

                    var human = hit.transform.GetComponent<HumanController>();
                    var vulnerable = hit.transform.GetComponent<Vulnerable>();

                    // apply damage
                    if(vulnerable)
                    {
                        // Damage reaches maxDamage when dist is at least outerRadius minus
                        // innerRadius. With 10, 4 and 10 as the defaults, a hit 7 units away gives
                        // dist 3, so damage is 10 * 3/6 = 5.
                        float damage = maxDamage * Mathf.Clamp01(dist / (outerRadius - innerRadius));
                        vulnerable.ApplyDamage(tag, damage, null);
                    }

                    // Objects with a HumanController take damage but are never pushed.
                    if (human == null && hit.rigidbody)
                    {
                        // push object
                        var forceVector = diff.normalized * (dist * force);
                        hit.rigidbody.AddForceAtPosition(forceVector, origin.position, ForceMode2D.Impulse);
                    }
                }

                // invoke post-explosion event
                if (OnPostExplosion != null)
                    OnPostExplosion(this, null);
                exploded = false;
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1,.5f,0);
            Gizmos.DrawWireSphere(DetermineOrigin().position, outerRadius);
            Gizmos.color = new Color(1,.1f,0);
            Gizmos.DrawWireSphere(DetermineOrigin().position, innerRadius);
        }

        /// <summary>
        /// To be called when the bomb must explode.
        /// </summary>
        public void Explode()
        {
            exploded = true;
        }

        private Transform DetermineOrigin()
        {
            return alternativeOrigin != null? alternativeOrigin : transform;
        }
    }
}
