/*
 * Shows one panel per rekaat of a prayer, each holding cells for prayer details. Prepare must run
 * first: it builds each used panel's lookup from detail to cell and its canvas group, hides azkar
 * cells when azkar is off, and activates the panel at zero alpha. Mark then swaps a cell's image
 * to its enabled sprite, and ShowRekaatPanel fades a panel in along fadeInCurve.
 */
using KidsApp.Core.Mosque;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.UI
{
    public class NamazIndicator : MonoBehaviour
    {
        [System.Serializable]
        public struct Cell
        {
            public BubbleCreator.NamazDetails detail;
            public Image image;
            public bool isEnabled { get; private set; }
            public Sprite enabledSprite;
            public void Enable()
            {
                image.sprite = enabledSprite;
                isEnabled = true;
            }
        }

        [System.Serializable]
        public struct RekaatPanel
        {
            public RectTransform panel;
            public CanvasGroup textCanvasGroup;
            public Cell[] cells;
            /// <summary>
            /// Filled by Init; its values are copies of the cell structs but share the same Image
            /// references.
            /// </summary>
            public Dictionary<BubbleCreator.NamazDetails, Cell> cellsDict;
            [System.NonSerialized]
            public CanvasGroup mainCanvasGroup;

            public void Init()
            {
                mainCanvasGroup = panel.GetComponent<CanvasGroup>();

                mainCanvasGroup.alpha = 0;
                textCanvasGroup.alpha = 1;

                cellsDict = new Dictionary<BubbleCreator.NamazDetails, Cell>();
                foreach (var c in cells)
                {
                    // A repeated detail is logged, then Dictionary.Add throws ArgumentException
                    // and the remaining cells are not added.
                    if (cellsDict.ContainsKey(c.detail))
                        Debug.LogWarning(string.Format("'{0}' is repeated!", c.detail));
                    cellsDict.Add(c.detail, c);
                }
            }
        }
        public AnimationCurve fadeInCurve;

        public RekaatPanel[] rakaatPanel;

        void Start()
        {
            for (int i = 0; i < rakaatPanel.Length; i++)
            {
                rakaatPanel[i].panel.gameObject.SetActive(false);
            }

            BubbleCreator.current.onNextRekaat += OnNextRekaat;
        }

        public void Mark(int rekaat, BubbleCreator.NamazDetails detail)
        {
            // rekaat must be below the count given to Prepare, and detail must have a cell in that
            // panel, or the lookup throws.
            rakaatPanel[rekaat].cellsDict[detail].Enable();
        }

        public void Prepare(int rekaatCount, bool isAzkarEnabled)
        {
            // rekaatCount must not exceed rakaatPanel.Length; panels beyond it stay inactive from
            // Start.
            for (int i = 0; i < rekaatCount; i++)
            {
                rakaatPanel[i].Init();
                foreach (var c in rakaatPanel[i].cells)
                {
                    // Every detail from TakbirZekr onward is treated as azkar and is shown only
                    // when azkar is enabled.
                    if (c.detail >= BubbleCreator.NamazDetails.TakbirZekr)
                        c.image.gameObject.SetActive(isAzkarEnabled);
                }
                rakaatPanel[i].panel.gameObject.SetActive(true);
            }
        }

        public void ShowRekaatPanel(int rekaat)
        {
            StartCoroutine(FadeIn(rekaat));
        }

        void OnNextRekaat(int newRekaat)
        {
        }

        IEnumerator FadeIn(int rekaat)
        {
            var keys = fadeInCurve.keys;
            // Time runs from 0 across the span between the first and last keys; with keys at 0 and
            // 0.5, the loop runs about 31 frames at 60 fps. The curve needs at least one key.
            var duration = keys[keys.Length - 1].time - keys[0].time;
            float fadeInTime = 0;
            var mainCanvasGroup = rakaatPanel[rekaat].mainCanvasGroup;
            while (fadeInTime <= duration)
            {
                mainCanvasGroup.alpha = fadeInCurve.Evaluate(fadeInTime);
                fadeInTime += Time.deltaTime;
                yield return null;
            }
            // Sets the last key's value so the alpha lands exactly there, since the last evaluated
            // time usually falls short of the end.
            mainCanvasGroup.alpha = fadeInCurve.keys[fadeInCurve.keys.Length - 1].value;
        }
    }
}
