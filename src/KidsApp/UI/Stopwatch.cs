/*
 * Countdown widget driven by an Animator. Start can call Show after a delay, and Show draws the
 * full duration and activates the root one frame later. Update counts down only after StartTiming.
 * When the remaining time reaches blinkThreshold, the blinking setter plays a hurry-up sound and
 * starts a repeating alarm. At zero, TimesUp plays the final clip, stops timing and raises
 * onTimesUp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Sh.Tools;
using System.Collections;

namespace KidsApp.UI
{
    [RequireComponent(typeof(Animator))]
    public class Stopwatch : MonoBehaviour
    {
        /// <summary>
        /// When enabled, Show is called automatically after value seconds.
        /// </summary>
        public FloatToggleProperty autoStartUpDelay = new FloatToggleProperty(true, 1f);
        /// <summary>
        /// determines whether the alarm appears as a running clock or hour glass at the beginning
        /// </summary>
        public bool isHourglass = true;

        public Text text;
        public RectTransform rootTransform;

        public float duration = 20f;
        public float blinkThreshold = 10f;
        public AudioClip sfxHurryUp;
        public AudioClip sfxAlarm;
        public AudioClip sfxTimesUp;
        public AudioSource audioSource;

        public UnityEvent onTimingStarted;
        public UnityEvent onTimesUp;
        public UnityEvent onHide;

        /// <summary>
        /// StartTiming sets this to true and StopTiming sets it to false. The countdown and the
        /// alarm loop both stop when it is false.
        /// </summary>
        public bool timing { get; private set; }

        private Animator anim;
        private float time;

        void Awake()
        {
            // The root stays hidden until Show activates it again.
            rootTransform.gameObject.SetActive(false);
        }

        IEnumerator Start()
        {
            // anim is assigned only here, so Show, Hide, blinking, StartTiming and StopTiming must
            // not run before Start.
            anim = GetComponent<Animator>();
            if (autoStartUpDelay.enabled)
            {
                yield return new WaitForSeconds(autoStartUpDelay.value);
                Show();
            }
        }

        void Update()
        {
            if (timing)
            {
                time -= Time.deltaTime;
                // Clamping to exactly zero lets the equality test below fire, and it keeps the
                // display from going negative.
                if (time < 0f)
                {
                    time = 0f;
                }
                UpdateDigits(time);
                if (time <= blinkThreshold)
                {
                    // This is set every frame below the threshold, but the setter acts only on a
                    // change, so the sounds start once.
                    blinking = true;
                }
                if (time == 0f)
                {
                    TimesUp();
                }
            }
        }

        public bool blinking
        {
            get { return anim.GetBool("Blink"); }
            set
            {
                if (anim.GetBool("Blink") != value)
                {
                    anim.SetBool("Blink", value);
                    if (value)
                    {
                        audioSource.PlayOneShot(sfxHurryUp);
                        // The alarm loop starts one second after the hurry-up clip ends.
                        StartCoroutine(PlayAlarmSfx(sfxHurryUp.length + 1f));
                    }
                }
            }
        }

        IEnumerator PlayAlarmSfx(float delay)
        {
            yield return new WaitForSeconds(delay);
            // The loop ends once timing stops or fewer seconds remain than the alarm clip lasts,
            // so no alarm starts that would run past zero.
            while (timing && time >= sfxAlarm.length)
            {
                audioSource.PlayOneShot(sfxAlarm);
                // The wait is at least one second, even for clips shorter than that.
                yield return new WaitForSeconds(Mathf.Max(sfxAlarm.length, 1f));
            }
        }

        public void Show()
        {
            UpdateDigits(duration);
            anim.SetBool("Show", true);
            StartCoroutine(EnableRootTransformOnNextFrame());
        }

        IEnumerator EnableRootTransformOnNextFrame()
        {
            // Waits one frame after the Show parameter is set before activating the root.
            yield return null;
            rootTransform.gameObject.SetActive(true);
        }

        public void Hide()
        {
            anim.SetBool("Show", false);
        }

        /// <summary>
        /// Only relays to onHide listeners. Hide does not call this.
        /// </summary>
        public void OnHide()
        {
            onHide.Invoke();
        }

        public void StartTiming()
        {
            if (isHourglass)
            {
                // For example, with duration 20 the speed is 2.1 / 20 = 0.105, which stretches the
                // hourglass animation across the whole countdown.
                float animDuration = 2.1f;
                anim.SetFloat("HourglassSpeed", animDuration / duration);
            }
            timing = true;
            onTimingStarted.Invoke();
            time = duration;
        }

        public void StopTiming()
        {
            timing = false;
            if (!isHourglass)
            {
                anim.SetBool("PlayHourglass", false);
            }
            anim.SetBool("Blink", false);
        }

        private void TimesUp()
        {
            audioSource.clip = sfxTimesUp;
            audioSource.Play();
            StopTiming();
            onTimesUp.Invoke();
        }

        private void UpdateDigits(float seconds)
        {
            // For example, 75.4 seconds gives min 1 and sec 15, shown as "01:15". 20 seconds shows
            // as "00:20".
            int min = (int)(seconds / 60f);
            int sec = Mathf.FloorToInt(seconds % 60f);
            text.text = string.Format("{0:00}:{1:00}", min, sec);
        }
    }
}
