/*
 * Drives one floating bubble. Show(true) starts two endless coroutines, one giving the Rigidbody2D
 * random impulses and one cycling the sprite's hue and saturation. If a BubbleTransition is
 * present, it also keeps the body kinematic and clicks locked until the transition ends. A click
 * raises onBubbleExploded unless the exploding callback returns false. Show(false) stops both
 * coroutines.
 */
using System.Collections;
using Sh.Tools;
using UnityEngine;

namespace KidsApp.Core.Mosque
{
    [RequireComponent(typeof(BubbleTransition))]
    [RequireComponent(typeof(Selectable))]
    public class BubbleBehaviour: MonoBehaviour {
        public BubbleCreator.NamazDetails detail;
        public int lifeCount;
        public AudioClip detailAudio;

        [Header("Physic:")]
        public float minForceDelay = 4;
        public float maxForceDelay = 10;
        public float maxForce = 10;

        [Header("Color:")]
        public float maxColorChangeDelay = 5;
        public float hueSpeed = 0.1f;
        public float saturationSpeed = 0.1f;

        private Selectable button;
        /// <summary>
        /// Decides whether a click may explode the bubble; SetBubbleExplodingCallback swaps it and
        /// returns the previous one, so a caller can put it back.
        /// </summary>
        private System.Func<BubbleBehaviour, bool> onBubbleExplodingCallback;
        private Rigidbody2D rigid;
        private BubbleTransition transition;
        private IEnumerator applyForceFrequently;
        private IEnumerator changeHSVFrequently;

        public event System.Action<BubbleBehaviour> onBubbleExploded;

        // Use this for initialization
        void Start()
        {
            button = GetComponent<Selectable>();
            // With no callback set, every click explodes the bubble; a callback returning false
            // cancels that click.
            button.onSelected.AddListener(()=> {
                if (onBubbleExplodingCallback == null ||
                    onBubbleExplodingCallback(this)) {
                    OnBubbleExploded();
                }
            });
            rigid = GetComponent<Rigidbody2D>();
            transition = GetComponent<BubbleTransition>();
        }

        public void Show(bool value)
        {
            gameObject.SetActive(value);
            if (value) {
                // The coroutine handles are stored so Show(false) can stop exactly these
                // instances.
                StartCoroutine(applyForceFrequently = ApplyForceFrequently());
                StartCoroutine(changeHSVFrequently = ChangeHSVFrequently());
                if (transition) {
                    // While the transition runs, the body is kinematic so impulses do not move it,
                    // and clicks stay locked until the transition's callback runs.
                    rigid.isKinematic = true;
                    Selectable.LockClick();
                    transition.StartTransition(() => {
                        rigid.isKinematic = false;
                        Selectable.UnlockClick();
                    });
                }
            } else {
                if (applyForceFrequently != null) {
                    StopCoroutine(applyForceFrequently);
                }
                if (changeHSVFrequently != null) {
                    StopCoroutine(changeHSVFrequently);
                }
            }
        }

        public System.Func<BubbleBehaviour, bool>  SetBubbleExplodingCallback(System.Func<BubbleBehaviour, bool> newCallback)
        {
            var oldValue = onBubbleExplodingCallback;
            onBubbleExplodingCallback = newCallback;
            return oldValue;
        }

        private void OnBubbleExploded()
        {
            if (onBubbleExploded != null) {
                onBubbleExploded(this);
            }
        }

        private IEnumerator ApplyForceFrequently()
        {
            while (true) {
                // Each impulse waits a random time between minForceDelay and maxForceDelay, 4 to
                // 10 s by default.
                yield return new WaitForSeconds(Random.Range(minForceDelay, maxForceDelay));
                // Random.insideUnitCircle never exceeds length 1, so the clamp changes the force
                // only when maxForce is below 1; with the default of 10, each impulse has a length
                // of at most 1.
                var force = Vector2.ClampMagnitude(Random.insideUnitCircle, maxForce);
                rigid.AddForce(force, ForceMode2D.Impulse);
            }
        }

        private IEnumerator ChangeHSVFrequently()
        {
            // A random start delay of up to maxColorChangeDelay seconds keeps bubbles from
            // changing colour in step.
            yield return new WaitForSeconds(Random.Range(0, maxColorChangeDelay));
            var rend = button.spriteRenderer;
            var saturationDir = 1;
            while (true) {
                float h, s, v;
                Color.RGBToHSV(rend.color, out h, out s, out v);
                h += Time.deltaTime*hueSpeed;
                // Saturation bounces between 0 and 1 by clamping and then reversing direction at
                // either end; at speed 0.1 each sweep takes about 10 s.
                s = Mathf.Clamp01(s + Time.deltaTime*saturationSpeed*saturationDir);
                if (s == 1) {
                    saturationDir = -1;
                } else if (s == 0) {
                    saturationDir = 1;
                }
                rend.color = Color.HSVToRGB(h, s, v);
                yield return null;
            }
        }
    }
}
