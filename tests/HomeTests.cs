/*
 * Drives the Home scene. It covers the fade-in and walk to the intro, the greeting-or-nagging
 * choice, walks to clicked floor or items with the camera following, doors that fade into the
 * other room, and items whose objectives need earlier ones done. It ends with the bed winning
 * against the stopwatch running out. The helpers read positions, count clip starts in Host.Lines
 * and match described objects. Greet gets through the opening to where clicks work again, and most
 * tests start from there.
 */
using System;
using System.Linq;
using KidsApp.Core.Home;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class HomeTests
	{
		static float PlayerX { get { return Host.Find("HomePlayer").transform.position.x; } }
		static float CameraX { get { return Camera.main.transform.position.x; } }
		/// <summary>
		/// Counts exact log lines, so a clip started twice gives 2, whereas Play.Sounded only tells
		/// whether it ever started.
		/// </summary>
		static int Times(string clip) { return Host.Lines.Count(l => l == "♪ " + clip); }
		/// <summary>
		/// The two leading spaces and the trailing ": " match a whole object name, so "HallDoor"
		/// does not match the "HallDoorArrow" line.
		/// </summary>
		static bool Shown(string name) { return Host.Describe().Contains("  " + name + ": "); }

		static void Until(Func<bool> done)
		{
			// Stops after 300 frames without failing, so the asserts that follow are what catch a
			// condition that never held.
			for (int i = 0; i < 300 && !done(); i++) Host.Step();
		}

		static void Go(string name, float seconds)
		{
			Host.Click(name);
			Host.Run(seconds);
		}

		/// <summary>The opening up to the greeting approved, with clicks free again.</summary>
		static void Greet()
		{
			Play.Start("Home");
			Host.Run(5);
			Go("Greeting", 4.2f);
		}

		[Fact]
		public void OpeningFadesInWalksToTheIntroAndAsksForGreetingOrNagging()
		{
			Play.Start("Home");
			Assert.True(Shown("CameraFade"));
			Host.Run(1.1f);
			Assert.False(Shown("CameraFade"));
			Assert.Equal(8, PlayerX, 0);
			Assert.Null(Host.Find("Greeting"));
			Host.Run(3);
			Assert.Equal(3, PlayerX, 0);
			Assert.True(Shown("Greeting") && Shown("Nagging"));
			// Before the choice is made, clicking an item leaves the player where it stands.
			Go("BagHook", 2);
			Assert.Equal(3, PlayerX, 0);

			Go("Greeting", 2.4f);
			Assert.True(Play.Sounded("greeting-speech"));
			// The well-done clip follows the greeting speech by about 0.2 seconds.
			Assert.False(Play.Sounded("well-done"));
			Host.Run(0.2f);
			Assert.True(Play.Sounded("well-done"));
			Assert.Null(Host.Find("Nagging"));
			Host.Run(1);
			Go("HallFloor", 2);
			Assert.Equal(0, PlayerX, 0);
			Assert.Equal(0, HomeManager.Objective.totalWrongChoices);

			Play.Start("Home");
			Host.Run(5);
			// Nagging counts one wrong choice and removes the greeting option.
			Go("Nagging", 3);
			Assert.True(Play.Sounded("nagging-speech") && Play.Sounded("try-again"));
			Assert.Equal(1, HomeManager.Objective.totalWrongChoices);
			Assert.Null(Host.Find("Greeting"));
		}

		[Fact]
		public void FloorAndItemsWalkThePlayerAndDoorsFadeIntoTheOtherRoom()
		{
			Greet();
			Go("HallFloor", 2.5f);
			Assert.Equal(0, PlayerX, 0);
			Assert.Equal(0, CameraX, 0);
			Go("BagHook", 3.5f);
			Assert.Equal(-3, PlayerX, 0);
			Assert.Equal(-3, CameraX, 0);
			Host.Click("HallDoor");
			Until(() => Shown("CameraFade"));
			// At the fade's start the camera is 5 units left of the player (8 and 3). In the other
			// room it ends 5 units right of the player (32 and 37).
			Assert.Equal(8, PlayerX, 0);
			Assert.Equal(3, CameraX, 0);
			Host.Run(1.1f);
			Assert.Equal(32, PlayerX, 0);
			Assert.Equal(37, CameraX, 0);
			Host.Run(1);
			Assert.False(Shown("CameraFade"));
		}

		[Fact]
		public void ItemsDoTheirObjectivesWhenTheirRequirementsAreDone()
		{
			Greet();
			Go("TV", 4.5f);
			// The TV's requirements are not done yet, so it counts a wrong choice and sounds
			// try-again once.
			Assert.Equal(1, Times("try-again"));
			Assert.Equal(1, HomeManager.Objective.totalWrongChoices);

			Host.Click("BagHook");
			// The second well-done follows the greeting's, which shows the bag objective is done.
			Until(() => Times("well-done") == 2);
			Assert.True(Host.Find("SchoolCloth").GetComponent<Animator>().GetBool("DropBag"));
			Host.Run(0.25f);
			Assert.True(Shown("BagInHand") && Shown("BagOnHook"));
			Host.Run(0.5f);
			Assert.True(Shown("HungBag") && Shown("HallDoorArrow") && !Shown("BagInHand"));
			Host.Run(1);
			// A finished item does nothing when clicked again: neither clip count changes.
			Go("BagHook", 1);
			Assert.True(Times("well-done") == 2 && Times("try-again") == 1);

			Go("HallDoor", 7);
			Host.Click("Wardrobe");
			Until(() => Shown("HomeCloth"));
			Assert.False(Shown("SchoolCloth"));
			// Wardrobe swaps the clothes first, and its well-done arrives about 0.6 seconds later.
			Assert.Equal(2, Times("well-done"));
			Host.Run(0.6f);
			Assert.Equal(3, Times("well-done"));
			Assert.True(Shown("BedroomDoorArrow") && !Shown("HallDoorArrow"));

			Host.Run(1);
			Go("BedroomDoor", 6);
			Host.Click("TV");
			Until(() => Shown("TvShow"));
			Host.Run(1);
			Assert.Contains("TvShow: movie clip", Host.Describe());
			Assert.True(Play.Sounded("tv-sound") && !Shown("HomeCloth"));
			Assert.True(Shown("HallDoorArrow") && !Shown("BedroomDoorArrow"));
			Host.Run(4.5f);
			Assert.False(Shown("TvShow"));
			Assert.True(Shown("HomeCloth"));

			Go("HallDoor", 8);
			Host.Click("Sink");
			// The sink brings the well-done count to 5 and then fades. After the fade, one more
			// sink click gives a sixth, and a further click adds none.
			Until(() => Times("well-done") == 5);
			Host.Run(3);
			Assert.True(Shown("CameraFade"));
			Host.Run(7.5f);
			Assert.False(Shown("CameraFade"));
			Go("Sink", 2);
			Assert.Equal(6, Times("well-done"));
			Host.Run(1);
			Go("Sink", 2);
			Assert.Equal(6, Times("well-done"));
			Assert.DoesNotContain(Host.Lines, l => l.StartsWith("exception"));
		}

		[Fact]
		public void TheBedWinsWhileTheStopwatchRunsAndTimeRunningOutFails()
		{
			Greet();
			Go("BagHook", 4);
			Go("HallDoor", 7);
			Go("Wardrobe", 4);
			Go("Sink", 13);
			Go("Sink", 2);
			Go("Bed", 3);
			// The bed's win saves the home gem both in the field and in PlayerPrefs.
			Assert.Equal(1, StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Value);
			Assert.Equal(1, PlayerPrefs.GetInt(StoreManager.KEY_HOME_GEMS_ACHIEVED));
			Host.Run(2);
			Assert.True(Host.Find("HomeGem").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
			Host.Run(4.5f);
			Assert.Contains("LevelEndText: \"!ﺕﺰﻓ ﺪﻘﻟ ،ﺖﻨﺴﺣﺃ\"", Host.Describe());
			Assert.True(Play.Sounded("win"));

			Play.Start("Home");
			// Left idle for 125 seconds, the stopwatch runs out, so times-up and then fail are
			// played.
			Host.Run(125);
			Assert.Contains("LevelEndText: \"!ﺕﺮﺴﺧ ﺪﻘﻟ\"", Host.Describe());
			Assert.True(Play.Sounded("times-up") && Play.Sounded("fail"));
		}
	}
}
