/*
 * Builds the mosque scene: a bubble for each prayer detail, the BubbleCreator that is handed them,
 * a rekaat indicator, the MosqueManager with its sounds, player clip and gem, and the prayer,
 * difficulty and stopwatch widgets. The widgets are chained through their events. Hiding the
 * prayer dialog shows the difficulty dialog, hiding that starts the game and shows the stopwatch,
 * and the stopwatch running out stops the game. The restart callback reads manager only when it
 * runs, so it sees the manager assigned later in Build.
 */
using System;
using System.Collections.Generic;
using GAF.Core;
using KidsApp.Core.Mosque;
using KidsApp.UI;
using KidsApp.UI.Dialogs;
using Sh.Tools;
using UnityEngine;
using UnityEngine.UI;
using Detail = KidsApp.Core.Mosque.BubbleCreator.NamazDetails;

namespace KidsApp.Example
{
	/// <summary>
	/// The mosque: choose a prayer and a difficulty, then pop the bubbles of its steps in order
	/// before the stopwatch runs out; the indicator marks each step, rekaat by rekaat.
	/// </summary>
	public static class MosqueScene
	{
		/// <summary>The details each rekaat's panel has a cell for, over all three prayers.</summary>
		static readonly Detail[][] PanelCells =
		{
			new[] { Detail.Takbir, Detail.TakbirZekr, Detail.Ghiam, Detail.GhiamZekr1, Detail.Rokooa, Detail.RokooaZekr, Detail.Sojood, Detail.SojoodZekr },
			new[] { Detail.Ghiam, Detail.GhiamZekr1, Detail.Rokooa, Detail.RokooaZekr, Detail.Sojood, Detail.SojoodZekr,
				Detail.Tashahod, Detail.TashahodZekr, Detail.TashahodAndSalam, Detail.TashahodAndSalamZekr },
			new[] { Detail.Ghiam, Detail.GhiamZekr2, Detail.Rokooa, Detail.RokooaZekr, Detail.Sojood, Detail.SojoodZekr,
				Detail.TashahodAndSalam, Detail.TashahodAndSalamZekr },
			new[] { Detail.Ghiam, Detail.GhiamZekr2, Detail.Rokooa, Detail.RokooaZekr, Detail.Sojood, Detail.SojoodZekr,
				Detail.TashahodAndSalam, Detail.TashahodAndSalamZekr },
		};

		public static void Build()
		{
			MosqueManager manager = null;
			var rig = Rig.Build(() => manager.RestartGame());
			var ui = rig.ui.transform;

			// Bubbles are made before their creator, so they have started when it hides them.
			var bubbles = new List<BubbleBehaviour>();
			// GetValues lists the enum's values sorted by their underlying numbers, so bubble i
			// goes with the i-th value.
			var details = (Detail[])Enum.GetValues(typeof(Detail));
			// Bubbles fill a grid five wide, 3 units apart: x runs from -6 to 6 and each row sits
			// 3 lower, so i = 7 gives x = 0, y = 0.
			for (int i = 0; i < details.Length; i++)
				bubbles.Add(Bubble(details[i], -6f + 3 * (i % 5), 3f - 3 * (i / 5)));

			var creator = Make.Add<BubbleCreator>("BubbleCreator");
			creator.bubbles = bubbles.ToArray();
			creator.audioSource = Make.Audio(creator.gameObject);
			creator.audioApprove = Make.Clip("approve", 0.5f);
			creator.audioDisapprove = Make.Clip("disapprove", 0.5f);
			creator.namazIndicator = Indicator(ui);

			manager = Make.Add<MosqueManager>("MosqueManager");
			manager.sfxWin = Make.Clip("win");
			manager.sfxFail = Make.Clip("fail");
			manager.player = Make.Add<GAFBakedMovieClip>("Player", manager.transform);
			var gem = Make.Image("MosqueGem", ui);
			Make.ShowState(gem.gameObject.AddComponent<Animator>(), 1f);
			manager.gemAnimation = gem.gameObject.AddComponent<GemAnimation>();

			var namaz = manager.dlgNamaz = Make.Ui("NamazDialog", ui).AddComponent<NamazDialog>();
			Make.DialogStates(namaz.GetComponent<Animator>(), "ShowNamazDialog");
			var names = new[] { "TwoRekaats", "ThreeRekaats", "FourRekaats" };
			namaz.namazButtons = new Button[3];
			namaz.gems = new NamazDialog.GemIndicator[3];
			for (int i = 0; i < 3; i++)
			{
				// Each lambda must capture its own copy; capturing i would give every button the
				// loop's final value 3, one past the last prayer.
				int id = i;
				namaz.namazButtons[i] = Make.Button(names[i], namaz.transform, () => namaz.OnSelectNamaz(id));
				namaz.gems[i].image = Make.Image(names[i] + "Gem", namaz.transform);
			}
			namaz.gemIconEnabled = Host.Sprite("gem earned");
			namaz.gemIconDisabled = Host.Sprite("gem not earned");

			var difficulty = manager.dlgDifficulty = Make.Ui("DifficultyDialog", ui).AddComponent<DifficultyDialog>();
			Make.DialogStates(difficulty.GetComponent<Animator>(), "ShowDifficultyDialog");
			difficulty.autoStartUpDelay.enabled = false;
			difficulty.buttons = new[]
			{
				Make.Button("Easy", difficulty.transform, () => difficulty.OnSelect(0)),
				Make.Button("Hard", difficulty.transform, () => difficulty.OnSelect(1)),
			};

			var watch = manager.stopwatch = Make.Ui("Stopwatch", ui).AddComponent<Stopwatch>();
			watch.autoStartUpDelay.enabled = false;
			watch.duration = 120;
			Make.ShowState(watch.GetComponent<Animator>(), 0.5f, "StartTiming");
			// The cast holds only while the image's transform is a RectTransform; otherwise it
			// throws InvalidCastException.
			watch.rootTransform = (RectTransform)Make.Image("Hourglass", watch.transform).transform;
			watch.text = Make.Text("StopwatchText", watch.rootTransform);
			watch.audioSource = Make.Audio(watch.gameObject);
			watch.sfxHurryUp = Make.Clip("hurry-up");
			watch.sfxAlarm = Make.Clip("alarm");
			watch.sfxTimesUp = Make.Clip("times-up");

			// Listeners are added after every widget exists; the difficulty dialog's hide runs
			// StartGame and then watch.Show, in the order they were added.
			namaz.onHide.AddListener(difficulty.ShowDialog);
			difficulty.onHide.AddListener(manager.StartGame);
			difficulty.onHide.AddListener(watch.Show);
			watch.onTimesUp.AddListener(manager.StopGame);
		}

		static BubbleBehaviour Bubble(Detail detail, float x, float y)
		{
			var r = Make.Sprite(detail.ToString(), null, x, y);
			r.gameObject.AddComponent<CircleCollider2D>().radius = 0.6f;
			var body = r.gameObject.AddComponent<Rigidbody2D>();
			// With no gravity the bubble stays where it is placed, and a drag of 5 slows any push
			// it gets to a stop.
			body.gravityScale = 0;
			body.drag = 5;
			r.gameObject.AddComponent<Selectable>().spriteRenderer = r;
			var b = r.gameObject.AddComponent<BubbleBehaviour>();
			b.detail = detail;
			b.detailAudio = Make.Clip(detail + " explanation", 3f);
			// The BubbleTransition must already be on the object once BubbleBehaviour is added;
			// otherwise t is null and the next line throws.
			var t = b.GetComponent<BubbleTransition>();
			t.hideOnStartup = false;
			t.startPos = new Vector2(0, -8);
			// All three fields get one AnimationCurve object, so changing the keys of one changes
			// the others.
			t.curveX = t.curveY = t.curveScale = Make.Curve(1f);
			return b;
		}

		static NamazIndicator Indicator(Transform ui)
		{
			var indicator = Make.Ui("NamazIndicator", ui).AddComponent<NamazIndicator>();
			indicator.fadeInCurve = Make.Curve(0.5f);
			// One panel per row of PanelCells, so four panels, named Rekaat1 to Rekaat4.
			indicator.rakaatPanel = new NamazIndicator.RekaatPanel[PanelCells.Length];
			for (int i = 0; i < PanelCells.Length; i++)
			{
				var name = "Rekaat" + (i + 1);
				var panel = Make.Ui(name, indicator.transform);
				panel.AddComponent<CanvasGroup>();
				indicator.rakaatPanel[i].panel = (RectTransform)panel.transform;
				indicator.rakaatPanel[i].textCanvasGroup = Make.Image(name + "Title", panel.transform).gameObject.AddComponent<CanvasGroup>();
				// One cell per detail in that row, each with its own image and a done sprite with
				// a name like "Rekaat2 Tashahod done".
				indicator.rakaatPanel[i].cells = Array.ConvertAll(PanelCells[i], d => new NamazIndicator.Cell
				{
					detail = d,
					image = Make.Image(name + " " + d, panel.transform),
					enabledSprite = Host.Sprite(name + " " + d + " done"),
				});
			}
			return indicator;
		}
	}
}
