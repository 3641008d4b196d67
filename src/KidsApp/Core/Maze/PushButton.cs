/*
 * Swaps the sprite on this object's Selectable: it starts at normal, shows pressed on pointer down
 * and returns to normal on pointer up.
 */
using Sh.Tools;
using UnityEngine;

namespace KidsApp.Core.Maze
{
    [RequireComponent(typeof(Selectable))]
    public class PushButton : MonoBehaviour {

        public Sprite normal;
        public Sprite pressed;

        /// <summary>
        /// Stays null until Start runs.
        /// </summary>
        public Selectable selectable { get; private set; }

        void Start()
        {
            selectable = GetComponent<Selectable>();
            selectable.spriteRenderer.sprite = normal;
            selectable.onPointerUp += () => {
                selectable.spriteRenderer.sprite = normal;
            };
            selectable.onPointerDown += () => {
                selectable.spriteRenderer.sprite = pressed;
            };
        }

        // Update is called once per frame
        void Update() {
        
        }
    }
}
