/*
 * Exercises game components that no scene places by building each one inside Host.Build. The tests
 * then step or run the host and check object state, the look description, the Host.Lines log, the
 * cursor texture and sounds through Play.Sounded. Each test starts with Play.Start() and builds
 * its own objects, and several call Rig.Build first. Probe plays a scene's own script, recording
 * the messages it receives and counting fixed steps, while Prefab, Sound and Score shorten setup
 * and reading.
 */
using System.Collections.Generic;
using System.Linq;
using KidsApp.Core;
using KidsApp.Core.Maze;
using KidsApp.Core.Player;
using KidsApp.Example;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	/// <summary>Parts the game offers that no scene places, each set up as a scene would hold it.</summary>
	public class ComponentsTests
	{
		/// <summary>A receiver as a scene's own script would be: hears messages, counts physics steps, hosts a crosshair.</summary>
		public class Probe : MonoBehaviour
		{
			/// <summary>
			/// Filled in arrival order by the message handlers below; the damage test compares the
			/// list as a whole.
			/// </summary>
			public List<string> heard = new List<string>();
			public int steps;
			/// <summary>
			/// Left unassigned here; the crosshair test uses it right after the component is added.
			/// </summary>
			public Crosshair crosshair;
			void FixedUpdate() { steps++; }
			void OnApplyDamage(Vulnerable.ApplyDamageInfo hit) { heard.Add("hit " + hit.hitterTag + " " + hit.damage); }
			void OnDie(string by) { heard.Add("die " + by); }
		}

		/// <summary>A prefab: kept under an inactive object, its clones are active.</summary>
		static GameObject Prefab(string name)
		{
			// Each call adds a fresh inactive Effects object to hold the template, so the template
			// never runs or shows itself.
			var shelf = Make.Obj("Effects");
			shelf.SetActive(false);
			return Make.Sprite(name, shelf.transform).gameObject;
		}

		static SoundEffect.DynamicAudioClip Sound(string clip, float seconds = 1)
		{
			return new SoundEffect.DynamicAudioClip { audioClip = Make.Clip(clip, seconds) };
		}

		static string Score() { return Host.Find("ScoreText").GetComponent<UnityEngine.UI.Text>().text; }

		[Fact]
		public void VulnerableReportsHitsAndDies()
		{
			Play.Start();
			Vulnerable crate = null, jar = null;
			Probe probe = null;
			Host.Build(() =>
			{
				Rig.Build();
				crate = Make.Sprite("Crate", null, 2, 1).gameObject.AddComponent<Vulnerable>();
				// With 4 of 4 health, one hit of 1 gives 3/4 = 0.75. Setting NormalizedHealth to 2
				// comes back as 4 health, and 0.25 leaves 1 health, so the next hit of 1 kills.
				crate.maxHealth = crate.health = 4;
				// Rigidbody2D and LooseObject let the dead crate drop below its starting height of
				// 1.
				crate.gameObject.AddComponent<Rigidbody2D>();
				crate.gameObject.AddComponent<LooseObject>();
				crate.gameObject.AddComponent<Scorable>();
				probe = crate.gameObject.AddComponent<Probe>();
				jar = Make.Sprite("Jar", null, -2, 0).gameObject.AddComponent<Vulnerable>();
				jar.destroyOnDie = true;
				// The jar is destroyed on death and leaves its dust clone at the jar's spot, at z
				// −1.
				jar.dieVfx = Prefab("Dust");
			});
			Host.Step();
			crate.ApplyDamage("Ball", 1, null);
			Assert.Equal(new[] { "hit Ball 1" }, probe.heard);
			Assert.Equal(0.75f, crate.NormalizedHealth);
			crate.NormalizedHealth = 2;
			Assert.Equal(4, crate.health);
			crate.NormalizedHealth = 0.25f;
			crate.ApplyDamage("Ball", 1, null);
			jar.ApplyDamage("Ball", 1, null);
			Host.Run(0.5f);
			Assert.Equal(new[] { "hit Ball 1", "die Ball" }, probe.heard);
			Assert.True(crate.transform.position.y < 0.5f, "the dead crate falls");
			// Only the crate has a Scorable, so its death alone sets the score shown here.
			Assert.Equal("100 :pIÝⱶH", Score());
			Assert.Null(Host.Find("Jar"));
			Assert.Equal(new Vector3(-2, 0, -1), Host.Find("Dust(Clone)").transform.position);
			Assert.Contains("Jar died by Ball", Host.Lines);
		}

		[Fact]
		public void PlayerPicksUpPickable()
		{
			Play.Start();
			// The effect volume setting carries into the sparkle's AudioSource, asserted as 0.5
			// below.
			StoreManager.FIELD_AUDIO_SFX.Value = 0.5f;
			Transform kid = null;
			Host.Build(() =>
			{
				Rig.Build();
				var sparkle = Prefab("Sparkle");
				Make.Audio(sparkle);
				var player = sparkle.AddComponent<SoundEffectPlayer>();
				player.autoPlay = true;
				player.clips.clips = new[] { Sound("sparkle") };
				var coin = Make.Sprite("Coin", null, 3, 0).gameObject;
				coin.AddComponent<BoxCollider2D>().isTrigger = true;
				coin.AddComponent<Pickable>().vfxPickUp = sparkle;
				coin.AddComponent<Scorable>();
				kid = Make.Sprite("Kid").transform;
				// The pickup needs the Player tag and a collider on the kid, and the coin is a
				// trigger; moving the kid onto (3, 0) makes them overlap.
				kid.tag = "Player";
				kid.gameObject.AddComponent<BoxCollider2D>();
				kid.gameObject.AddComponent<HumanController>();
			});
			Host.Run(0.2f);
			Assert.NotNull(Host.Find("Coin"));
			kid.position = new Vector3(3, 0, 0);
			Host.Run(0.2f);
			Assert.Null(Host.Find("Coin"));
			Assert.Single(Host.Lines, "♪ sparkle");
			Assert.Equal(0.5f, Host.Find("Sparkle(Clone)").GetComponent<AudioSource>().volume);
			Assert.Equal("500 :pIÝⱶH", Score());
		}

		[Fact]
		public void ActivatorEndsTheLevelOnce()
		{
			Play.Start();
			Transform kid = null;
			Host.Build(() =>
			{
				var gm = Rig.Build().gameManager;
				gm.eolType = GameManager.EolType.Activator;
				// With a 1 s delay nothing shows 0.5 s after entering. After leaving and entering
				// again the text appears, and the level-end music is logged only once.
				gm.finishLevelDelay = 1;
				gm.levelEndMusic = Make.Clip("level-end", 5);
				var exit = Make.Add<BoxCollider2D>("ExitZone", gm.transform, 4, 0);
				exit.isTrigger = true;
				exit.gameObject.AddComponent<Activator>();
				kid = Make.Add<BoxCollider2D>("Kid").transform;
				kid.tag = "Player";
			});
			Host.Step();
			kid.position = new Vector3(4, 0, 0);
			Host.Run(0.5f);
			Assert.DoesNotContain("Well done!", Host.Describe());
			kid.position = Vector3.zero;
			Host.Run(0.2f);
			kid.position = new Vector3(4, 0, 0);
			Host.Run(1.5f);
			Assert.Contains("LevelEndText: \"Well done!\"", Host.Describe());
			Assert.Single(Host.Lines, "♪ level-end");
		}

		[Fact]
		public void PathwayWalksForwardAndBack()
		{
			Play.Start();
			Pathway path = null;
			Host.Build(() =>
			{
				path = Make.Add<Pathway>("Path");
				// Waypoints sit at x = 0, 2, 4; Substring(8) cuts the 8-letter Waypoint prefix to
				// leave the index.
				path.waypoints = new[] { 0, 1, 2 }.Select(i => Make.Obj("Waypoint" + i, path.transform, 2 * i).transform).ToArray();
			});
			Host.Step();
			var handle = path.GetNavigationHandle();
			var order = new List<string>();
			for (int i = 0; i < 7; i++)
			{
				order.Add(path.GetWaypoint(handle).name.Substring(8));
				path.NextWaypoint(handle);
			}
			// Seven steps over three points go to the end and back: 0, 1, 2, 1, 0, 1, 2.
			Assert.Equal("0121012", string.Concat(order));
		}

		[Fact]
		public void FixFlipAndPlayerTargetFollowTheirObjects()
		{
			Play.Start();
			Transform hero = null;
			PlayerTarget door = null;
			Host.Build(() =>
			{
				hero = Make.Obj("Hero").transform;
				Make.Sprite("Cape", hero, 0, 1).gameObject.AddComponent<FixFlip>();
				door = Make.Add<PlayerTarget>("Door", null, 3, 0);
				door.localStopPosition = new Vector2(1, 0);
			});
			Host.Step();
			Assert.Contains("Cape: sprite Cape", Host.Describe());
			Assert.DoesNotContain("flipped", Host.Describe());
			// Mirroring the parent on x makes FixFlip set the child sprite's flipX after a step.
			hero.localScale = new Vector3(-1, 1, 1);
			Host.Step();
			Assert.Contains("Cape: sprite Cape flipped", Host.Describe());
			// stopPosition is the door's position plus localStopPosition: (3, 0) + (1, 0) = (4,
			// 0). After a move to (5, 2) it reads (6, 2) with no step in between, so it is worked
			// out on each read.
			Assert.Equal(new Vector2(4, 0), door.stopPosition);
			door.transform.position = new Vector3(5, 2, 0);
			Assert.Equal(new Vector2(6, 2), door.stopPosition);
		}

		[Fact]
		public void EnableAfterDelayEnablesItsTargetLater()
		{
			Play.Start();
			Animator spinner = null;
			Host.Build(() =>
			{
				spinner = Make.Add<Animator>("Spinner");
				var delay = spinner.gameObject.AddComponent<EnableAfterDelay>();
				delay.minDelay = 1;
				delay.maxDelay = 2;
				delay.target = spinner;
			});
			Host.Step();
			// The first step leaves the target disabled; 0.9 s is under the 1 s minimum, and 2.1 s
			// in all is past the 2 s maximum.
			Assert.False(spinner.enabled);
			Host.Run(0.9f);
			Assert.False(spinner.enabled);
			Host.Run(1.2f);
			Assert.True(spinner.enabled);
		}

		[Fact]
		public void SelectableClicksLocksAndGroups()
		{
			Play.Start();
			Selectable star = null, moon = null;
			Selectable[] row = null;
			var picked = new List<string>();
			Host.Build(() =>
			{
				Rig.Build();
				star = Make.Clickable("Star", null, -3, 2);
				star.audioSource = Make.Audio(star.gameObject);
				star.sfxClick = Make.Clip("ding", 0.2f);
				moon = Make.Clickable("Moon", null, 3, 2);
				moon.ignoreClickLock = true;
				row = new[] { -2, 0, 2 }.Select(x => Make.Clickable("Row" + x, null, x, -2)).ToArray();
				foreach (var s in row) s.groupName = "row";
				foreach (var s in row.Concat(new[] { star, moon }))
				{
					var name = s.name;
					s.onSelected.AddListener(() => picked.Add(name));
				}
			});
			Host.Step();
			// Held for three steps, the star shows tinted; once released, the tint is gone within
			// 0.5 s and the ding has played.
			Host.MouseDown(Camera.main.WorldToScreenPoint(star.transform.position));
			Host.Step(3);
			Assert.Contains("Star: sprite Star tinted", Host.Describe());
			Host.MouseUp();
			Host.Run(0.5f);
			Assert.DoesNotContain("tinted", Host.Describe());
			Assert.True(Play.Sounded("ding"));

			// Locks count up: while either lock holds, only the moon, which ignores locks, is
			// picked, and the star is picked again after the second unlock.
			Selectable.LockClick();
			Selectable.LockClick();
			Host.Click(star.gameObject);
			Host.Click(moon.gameObject);
			Selectable.UnlockClick();
			Host.Click(star.gameObject);
			Selectable.UnlockClick();
			Host.Click(star.gameObject);

			// Dragging from one row member over the others selects each in turn, as they share a
			// group name.
			Host.MouseDown(Camera.main.WorldToScreenPoint(row[0].transform.position));
			Host.MouseMove(Camera.main.WorldToScreenPoint(row[1].transform.position));
			Host.MouseMove(Camera.main.WorldToScreenPoint(row[2].transform.position));
			Host.Step(3);
			Host.MouseUp();
			Assert.Equal(new[] { "Star", "Moon", "Star", "Row-2", "Row0", "Row2" }, picked);
		}

		[Fact]
		public void SoundEffectVariesAndPlayerRepeats()
		{
			Play.Start();
			AudioSource speaker = null;
			SoundEffectPlayer chime = null;
			var effect = new SoundEffect { clips = new[] { Sound("pop"), Sound("bang") } };
			foreach (var c in effect.clips)
			{
				// Pitch 2 plus a variance of 0.1 to 0.2 lands in 2.1 to 2.2. Only a negative low
				// volume variance is set, and the asserted volume stays at or under 0.5 × 0.8 =
				// 0.4.
				c.pitchScale = 2; c.pitchVarianceLow = 0.1f; c.pitchVarianceHigh = 0.2f;
				c.volumeScale = 0.5f; c.volumeVarianceLow = -0.1f;
			}
			Host.Build(() =>
			{
				speaker = Make.Audio(Make.Obj("Speaker"));
				chime = Make.Audio(Make.Obj("Chime")).gameObject.AddComponent<SoundEffectPlayer>();
				chime.clips.clips = new[] { Sound("chime", 0.5f) };
				// A 1 to 2 s start delay: silent at 0.9 s, heard by 2.1 s. Looping plays it again
				// within 3 s, and once looping is off the Chime object is gone after its last
				// play.
				chime.delayMin = 1;
				chime.delayMax = 2;
				chime.autoPlay = chime.loop = true;
			});
			Host.Step();
			for (int i = 0; i < 10; i++)
			{
				effect.Play(speaker, 0.8f);
				Assert.InRange(speaker.pitch, 2.1f, 2.2f);
				Assert.InRange(speaker.volume, 0.3f, 0.4f);
			}
			Assert.True(Play.Sounded("pop") && Play.Sounded("bang"));

			Host.Run(0.9f);
			Assert.False(Play.Sounded("chime"));
			Host.Run(1.2f);
			Assert.True(Play.Sounded("chime"));
			Host.Run(3);
			Assert.True(Host.Lines.Count(l => l == "♪ chime") >= 2);
			chime.loop = false;
			Host.Run(3);
			Assert.Null(Host.Find("Chime"));
		}

		[Fact]
		public void SpriteAnimatorPlaysSortedFramesThenGoes()
		{
			Play.Start();
			SpriteRenderer spark = null;
			Host.Build(() =>
			{
				var a = Make.Add<SpriteAnimator>("Spark");
				Make.Audio(a.gameObject);
				// Sorting must go by the number in each name, giving 1, 2, 10, where plain text
				// order would put 10 before 2.
				a.sprites = new[] { "spark (10)", "spark (2)", "spark (1)" }.Select(Host.Sprite).ToArray();
				a.sort = a.autoPlay = true;
				// At 10 fps, frames are 0.1 s apart, so first to third takes about 0.2 s; the
				// window allows a step either way.
				a.fps = 10;
				a.sfx.clips = new[] { Sound("fizz", 0.5f) };
				spark = a.GetComponent<SpriteRenderer>();
				var glow = Make.Add<SpriteAnimator>("Glow", null, 2, 0);
				glow.sprites = new[] { Host.Sprite("glow a"), Host.Sprite("glow b") };
				glow.autoPlay = glow.loop = true;
			});
			var shown = new List<string>();
			var times = new List<float>();
			// Stops once Spark is gone, the non-looping animator having removed its object, or
			// after 30 steps.
			for (int i = 0; i < 30 && Host.Find("Spark"); i++)
			{
				Host.Step();
				if (spark.sprite != null && !shown.Contains(spark.sprite.name))
				{
					shown.Add(spark.sprite.name);
					times.Add(Time.time);
				}
			}
			Assert.Equal(new[] { "spark (1)", "spark (2)", "spark (10)" }, shown);
			Assert.InRange(times[2] - times[0], 0.19f, 0.25f);
			Assert.True(Play.Sounded("fizz"));
			Assert.Null(Host.Find("Spark"));
			Host.Run(2);
			Assert.Contains("Glow: sprite glow", Host.Describe());
		}

		[Fact]
		public void CrosshairFollowsTheAngleAndLoopsNear()
		{
			Play.Start();
			Probe gun = null;
			Host.Build(() =>
			{
				gun = Make.Add<Probe>("Gun");
				// Five images: angle 30 shows the first and 10 the second. At 0 they run on to the
				// last and then loop back from index 3, giving 3, 4, 3, 4.
				gun.crosshair.loopIndex = 3;
				gun.crosshair.fps = 10;
				gun.crosshair.images = Enumerable.Range(0, 5).Select(i => new Texture2D(32, 32) { name = "aim " + i }).ToArray();
			});
			Host.Step();
			var aim = gun.crosshair;
			aim.MonoBehaviour = gun;
			aim.AngleToTarget = 30;
			aim.Activate(true);
			Host.Run(0.5f);
			Assert.Equal("aim 0", Host.CursorTexture.name);
			aim.AngleToTarget = 10;
			Host.Run(0.5f);
			Assert.Equal("aim 1", Host.CursorTexture.name);
			aim.AngleToTarget = 0;
			var seen = new List<string>();
			for (int i = 0; i < 30; i++)
			{
				Host.Step();
				if (seen.LastOrDefault() != Host.CursorTexture.name) seen.Add(Host.CursorTexture.name);
			}
			Assert.StartsWith("aim 1,aim 2,aim 3,aim 4,aim 3,aim 4", string.Join(",", seen));
			aim.Activate(false);
			Assert.Null(Host.CursorTexture);
		}

		[Fact]
		public void RandomChoiceFollowsWeightsAndStateVetoes()
		{
			Play.Start();
			var dice = new RandomProbabilities
			{
				elements = new[]
				{
					new RandomProbabilities.RandomElement { name = "red", probability = 1 },
					new RandomProbabilities.RandomElement { name = "blue", probability = 3 },
				}
			};
			dice.Reset();
			// Weights 1 and 3 give blue 3/4 of the time, about 300 of 400; the window is ±30.
			Assert.InRange(Enumerable.Range(0, 400).Count(i => dice.Choose().name == "blue"), 270, 330);
			dice.Exclude("BLUE");
			Assert.All(Enumerable.Range(0, 20), i => Assert.Equal("red", dice.Choose().name));
			Assert.Same(dice.elements[1], dice.FindElement("Blue"));

			var calls = new List<string>();
			var state = new GenericState<Pickable.Type>(Pickable.Type.Health,
				v => { calls.Add("setting " + v); return v != Pickable.Type.Key; }, v => calls.Add("set " + v));
			// The first callback vetoes Key by returning false, so the value stays Health. Setting
			// Gun a second time, unchanged, calls neither callback.
			state.Value = Pickable.Type.Key;
			Assert.Equal(Pickable.Type.Health, state.Value);
			state.Value = Pickable.Type.Gun;
			state.Value = Pickable.Type.Gun;
			Assert.Equal(Pickable.Type.Gun, state.Value);
			Assert.Equal(new[] { "setting Key", "setting Gun", "set Gun" }, calls);
		}

		[Fact]
		public void UtilsToleranceTimeScaleAndAnimDuration()
		{
			Play.Start();
			// Within tolerance at 9 off 100 but not at 15; near zero, 0.05 passes and 0.2 fails.
			Assert.True(Utils.Approximately(100, 109));
			Assert.False(Utils.Approximately(100, 115));
			Assert.True(Utils.Approximately(0, 0.05f));
			Assert.False(Utils.Approximately(0, 0.2f));

			Probe clock = null;
			Host.Build(() => clock = Make.Add<Probe>("Clock"));
			Host.Step();
			clock.steps = 0;
			Host.Run(1);
			int perSecond = clock.steps;
			// About 50 fixed steps per second, matching the 0.02 s fixedDeltaTime asserted after
			// the reset.
			Assert.InRange(perSecond, 49, 51);
			Utils.TimeState saved;
			// saved receives the time settings that ResetScaledTime puts back below.
			Utils.ScaleTime(0.5f, out saved);
			clock.steps = 0;
			Host.Run(1); // the same steps per real second: slow motion stays smooth
			Assert.InRange(clock.steps, perSecond - 1, perSecond + 1);
			Utils.ResetScaledTime(saved);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime);

			// Each state lasts length / speed: 2 / 2 = 1 s and 3 / 0.5 = 6 s, 7 s in all.
			Assert.Equal(7f, Utils.GetAnimDuration(new AnimationState { length = 2, speed = 2 }, new AnimationState { length = 3, speed = 0.5f }));
		}
	}
}
