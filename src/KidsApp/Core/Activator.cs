/*
 * Relays 2D trigger enter, stay and exit events from objects whose root is tagged Player to this
 * object and its ancestors through SendMessageUpwards. Each message carries an Info pairing this
 * activator with the touching collider.
 */
using UnityEngine;


namespace KidsApp.Core
{
	public class Activator : MonoBehaviour 
	{

		void Start () 
		{
		}

		void Update () 
		{

		}

		void OnTriggerEnter2D (Collider2D other)
		{
			// The tag is checked on the root, so child colliders of a player also count.
			if(other.transform.root.CompareTag("Player"))
				SendMessageUpwards("OnActivatorEnter", new Info(this, other));
		}

		void OnTriggerStay2D (Collider2D other)
		{
			if(other.transform.root.CompareTag("Player"))
				SendMessageUpwards("OnActivatorStay", new Info(this, other));
		}

		void OnTriggerExit2D (Collider2D other)
		{
			if(other.transform.root.CompareTag("Player"))
				SendMessageUpwards("OnActivatorExit", new Info(this, other));
		}

		public class Info
		{
			public Activator activator;
			public Collider2D collider;

			public Info(Activator activator, Collider2D collider)
			{
				this.activator = activator;
				this.collider = collider;
            }
        }
    }
}
