/*
 * Tracks health for a damageable object: ApplyDamage either kills it or sends OnApplyDamage, and
 * Die spawns an optional effect, sends OnDie to the components on this object, such as Scorable,
 * and may destroy it.
 */
using UnityEngine;
using Sh.Tools;

namespace KidsApp.Core
{
	public class Vulnerable : MonoBehaviour
	{
		#region Variables
		public float maxHealth = 1.0f;
		public float health = 1.0f;
		public GameObject dieVfx;
		public bool destroyOnDie;
		public string substance;
		public SoundEffect sfxHit;
		public AudioSource audioSource;
		#endregion
		
		void Start () 
		{
		}
		
		void Update () 
		{
			// Keeps values written directly from outside within 0..maxHealth, once per frame.
			health = Mathf.Clamp(health, 0, maxHealth);
		}
		
		public void ApplyDamage(string hitterTag, float damage, Collision2D collision)
		{
			health -= damage;
			
			if (health <= 0f)
			{
				health = 0f;
				Die(hitterTag);
			}
			else
			{
				SendMessage("OnApplyDamage",
				            new ApplyDamageInfo(hitterTag, damage, collision),
				            SendMessageOptions.DontRequireReceiver);				
			}
		}
		
		public void Die(string hitterTag)
		{
			print(name + " died by " + hitterTag);
			
			if (dieVfx != null)
				Instantiate(dieVfx, transform.position + Vector3.back, Quaternion.identity);
			
			SendMessage("OnDie", hitterTag, SendMessageOptions.DontRequireReceiver);
			
			// OnDie is sent before destruction so receivers still see the object.
			if (destroyOnDie)
			Destroy(gameObject);
		}
		
		public float NormalizedHealth
		{
			get
			{
				return health / maxHealth;
			}
			
			set
			{
				// Out-of-range input is clamped first, e.g. 1.5 sets full health.
				value = Mathf.Clamp01(value);
				health = value * maxHealth;
			}
		}
		
		public class ApplyDamageInfo
		{
			public string hitterTag;
			public float damage;
			public Collision2D collision;

			public ApplyDamageInfo(string hitterTag, float damage, Collision2D collision)
			{
				this.hitterTag = hitterTag;
				this.damage = damage;
				this.collision = collision;
			}

		}
	}
}
