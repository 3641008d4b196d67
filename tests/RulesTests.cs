/*
 * Rule-level checks outside any stage scene. They cover first-run defaults and the version stamp
 * in a fresh load context, change tracking on stored fields, BubbleCreator.NamazStatus stepping
 * through every prayer, and a single Explosive blast's damage and push. The prayer and blast tests
 * build minimal objects with Host.Build, and run one frame so their setup has run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using KidsApp.Core;
using KidsApp.Core.Mosque;
using KidsApp.Example;
using KidsApp.UI;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class RulesTests
	{
		[Fact]
		public void FirstRunLoadsDefaultsAndStampsTheVersion()
		{
			// A fresh copy of the game and the engine, so StoreManager is first touched with nothing stored.
			var context = new AssemblyLoadContext("first run", true);
			var dir = Path.GetDirectoryName(typeof(StoreManager).Assembly.Location);
			// Stubs is loaded into the same context as the game, and PlayerPrefs is later read
			// from that context's copy rather than from the test's.
			context.LoadFromAssemblyPath(Path.Combine(dir, "Stubs.dll"));
			var game = context.LoadFromAssemblyPath(Path.Combine(dir, "KidsApp.dll"));
			var store = game.GetType("Sh.Tools.StoreManager");
			object Field(string name)
			{
				var field = store.GetField(name).GetValue(null);
				return field.GetType().GetProperty("Value").GetValue(field);
			}
			// Reading the fields gives their defaults, and the stored "Version" key must then hold
			// the same value.
			Assert.Equal("0.1", Field("FIELD_VERSION"));
			Assert.Equal(1.0f, Field("FIELD_AUDIO_MUSIC"));
			Assert.Equal(0, Field("FIELD_SVG_ACHIEVED_ALL_GEMS"));
			Assert.Equal("", Field("FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED"));
			var prefs = context.Assemblies.First(a => a.GetName().Name == "Stubs").GetType("UnityEngine.PlayerPrefs");
			Assert.Equal("0.1", prefs.GetMethod("GetString").Invoke(null, new object[] { "Version", "" }));
			// The context was created collectible, so it can be unloaded once the checks are done.
			context.Unload();
		}

		[Fact]
		public void StoredFieldsWriteOnlyWhatChanged()
		{
			Play.Start();
			var gems = StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED;
			int told = 0;
			System.Action listener = () => told++;
			gems.onSaveIfChanged += listener;
			try
			{
				gems.Value = 1;
				// SaveIfChanged writes and notifies only when the value differs from the last
				// saved one. Setting 1 again gives false, and the listener has still been told
				// once.
				Assert.True(gems.SaveIfChanged());
				Assert.Equal(1, PlayerPrefs.GetInt(StoreManager.KEY_MAZE_GEMS_ACHIEVED));
				Assert.False(gems.SaveIfChanged());
				gems.Value = 1;
				Assert.False(gems.SaveIfChanged());
				Assert.Equal(1, told);

				PlayerPrefs.SetInt(StoreManager.KEY_MAZE_GEMS_ACHIEVED, 3);
				// Load takes the stored 3 and marks the field unchanged, so nothing is saved or
				// notified.
				Assert.Equal(3, gems.Load());
				Assert.False(gems.Changed);
				Assert.False(gems.SaveIfChanged());
				Assert.Equal(1, told);
			}
			finally
			{
				// The field is static and outlives the test, so the listener is removed even if an
				// assert fails.
				gems.onSaveIfChanged -= listener;
			}
		}

		[Fact]
		public void PrayersGoThroughEveryStepAndEndDone()
		{
			Play.Start();
			BubbleCreator creator = null;
			Host.Build(() =>
			{
				creator = Make.Add<BubbleCreator>("Bubbles");
				var indicator = creator.namazIndicator = Make.Add<NamazIndicator>("Indicator");
				indicator.fadeInCurve = Make.Curve(0.1f);
				// Four bare rekaat panels with no cells, enough for Prepare to work with any
				// prayer.
				indicator.rakaatPanel = new NamazIndicator.RekaatPanel[4];
				for (int i = 0; i < 4; i++)
				{
					indicator.rakaatPanel[i].panel = (RectTransform)Make.Ui("Rekaat " + i, indicator.transform).transform;
					indicator.rakaatPanel[i].panel.gameObject.AddComponent<CanvasGroup>();
					indicator.rakaatPanel[i].textCanvasGroup = Make.Ui("Text " + i, indicator.transform).AddComponent<CanvasGroup>();
					indicator.rakaatPanel[i].cells = new NamazIndicator.Cell[0];
				}
			});
			Host.Step();
			var rekaats = new List<int>();
			var done = new List<int>();
			creator.onNextRekaat += rekaats.Add;
			creator.onNamazDone += done.Add;

			// steps: two, three and four rekaats; the last step of each prayer
			var expected = new[] { 8, 12, 15 };
			for (int namaz = 0; namaz < 3; namaz++)
				foreach (var azkar in new[] { false, true })
				{
					rekaats.Clear();
					creator.namazStatus = new BubbleCreator.NamazStatus(namaz, azkar);
					creator.namazIndicator.Prepare(creator.namazStatus.rekaatCount, azkar);
					var steps = new List<BubbleCreator.NamazDetails>();
					while (!creator.namazStatus.isDone)
					{
						var status = creator.namazStatus;
						// With azkar on, a zekr is due whenever its id is behind the next
						// action's, so each action is followed by its zekr and the counts double,
						// for example 8 steps become 16.
						steps.Add(azkar && status.nextZekrId < status.nextActionId ? status.nextZekr : status.nextAction);
						creator.namazStatus.Next();
					}
					Assert.Equal(expected[namaz] * (azkar ? 2 : 1), steps.Count);
					Assert.Equal(BubbleCreator.NamazDetails.Takbir, steps[0]);
					Assert.Equal(azkar ? BubbleCreator.NamazDetails.TakbirZekr : BubbleCreator.NamazDetails.Ghiam, steps[1]);
					Assert.Equal(azkar ? BubbleCreator.NamazDetails.TashahodAndSalamZekr : BubbleCreator.NamazDetails.TashahodAndSalam, steps[steps.Count - 1]);
					// onNextRekaat reports 1 up to the rekaat count, and onNamazDone reports the
					// prayer index.
					Assert.Equal(Enumerable.Range(1, namaz + 1), rekaats);
					Assert.Equal(namaz, done[done.Count - 1]);
					// Next returns false once the prayer is done.
					Assert.False(creator.namazStatus.Next());
				}
			// Three prayers, each with and without azkar, give six completions.
			Assert.Equal(6, done.Count);
		}

		[Fact]
		public void OneExplodeIsOneBlast()
		{
			Play.Start();
			Explosive bomb = null;
			Vulnerable target = null;
			Rigidbody2D loose = null;
			Host.Build(() =>
			{
				bomb = Make.Add<Explosive>("Bomb");
				// All layer bits are set, so the blast reaches objects on any layer.
				bomb.layer = ~0;
				target = Make.Add<Vulnerable>("Crate", null, 7, 0);
				target.maxHealth = target.health = 10;
				target.gameObject.AddComponent<BoxCollider2D>().size = Vector2.zero;
				loose = Make.Add<Rigidbody2D>("Ball", null, 0, 3);
				loose.gravityScale = 0;
				loose.gameObject.AddComponent<BoxCollider2D>().size = Vector2.zero;
			});
			int blasts = 0;
			bomb.OnPostExplosion += (s, e) => blasts++;
			Host.Step();
			bomb.Explode();
			// Half a second of frames gives any repeated blast time to fire; the count must still
			// be 1.
			Host.Run(0.5f);

			Assert.Equal(1, blasts);
			// 7 units away: 3 inside the outer radius of 10, out of the 6 between it and the inner 4.
			Assert.Equal(5f, target.health, 3);
			// 3 units away: 7 inside, the full force of 20 for each unit, pushed away from the bomb.
			Assert.Equal(new Vector2(0, 140), loose.velocity);
		}
	}
}
