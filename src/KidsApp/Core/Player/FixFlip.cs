using UnityEngine;

namespace KidsApp.Core.Player
{
	/// <summary>
	/// Mirrors the root object's horizontal flip onto this sprite, so a child sprite follows the
	/// character's facing direction.
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	public class FixFlip : MonoBehaviour 
	{
		private SpriteRenderer rend;
		private Transform master;
		
		// Use this for initialization
		void Start () 
		{
			master = transform.root;
			rend = GetComponent<SpriteRenderer>();
		}
		
		// Update is called once per frame
		void Update () 
		{
			// A negative root scale on x means the root is mirrored, and the sprite flips to
			// match.
			rend.flipX = master.localScale.x < 0;
		}
	}
}
