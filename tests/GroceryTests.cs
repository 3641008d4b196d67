/*
 * Exercises the Grocery scene. Food clicks do nothing until the start button is pressed. After
 * that, the player walks to a clicked food with the camera locked to it, eats it and reacts as the
 * health rule decides. Further tests cover checkout against the goal with its saved gem, the cars'
 * random speeds, and clamped against unclamped health over a series of meals. Eat waits nine
 * seconds, so each call starts from a scene that has settled after the previous meal.
 */
using System.Linq;
using KidsApp.Core.Grocery;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class GroceryTests
	{
		/// <summary>The scene as loaded, after its first frame (its Starts) has run.</summary>
		static void Open()
		{
			Play.Start("Grocery");
			Host.Step();
		}

		/// <summary>Clicks a food and waits out the walk, the meal and the player's reaction.</summary>
		static void Eat(string food)
		{
			Host.Click(food);
			Host.Run(9);
		}

		/// <summary>
		/// Host.Find gives null for a missing object, so this throws NullReferenceException when
		/// the name is not in the scene.
		/// </summary>
		static float X(string name) { return Host.Find(name).transform.position.x; }

		[Fact]
		public void ClicksOnFoodWaitForTheStart()
		{
			Open();
			// Before StartButton the click is ignored: the apple stays and the player does not
			// move from x = 0.
			Eat("Apple");
			Assert.NotNull(Host.Find("Apple"));
			Assert.Equal(0, X("Player"));

			Host.Click("StartButton");
			Assert.Null(Host.Find("StartButton"));
			Eat("Apple");
			Assert.Null(Host.Find("Apple"));
			Assert.Contains("HealthBar: image HealthBar filled 0.5", Host.Describe());
		}

		[Fact]
		public void ShoppingWalksToTheFoodEatsItAndReacts()
		{
			Open();
			// Three seconds in, the first meal's wait ends before its eating clip does.
			Host.Run(3);
			Host.Click("StartButton");
			Host.Click("Apple");
			// The loop is capped at 300 frames and stops once the apple is gone. Every frame the
			// camera's x must equal the player's, so the camera follows without lag.
			for (int i = 0; i < 300 && Host.Find("Apple") != null; i++)
			{
				Host.Step();
				Assert.Equal(X("Player"), X("Main Camera"));
			}
			Assert.Equal(-4, X("Player"), 2);

			// The meal's first sprite appears only after a few more frames at the food.
			Host.Step(8);
			Assert.Contains("MealBegin: sprite Apple tinted", Host.Describe());
			Host.Run(0.5f);
			var look = Host.Describe();
			Assert.DoesNotContain("MealBegin", look);
			Assert.Contains("PlayerEating: movie clip", look);
			Assert.DoesNotContain("PlayerWalk", look);
			Assert.True(Play.Shows("HealthBar: image HealthBar filled 0"));

			Host.Run(3);
			look = Host.Describe();
			Assert.Contains("HealthBar: image HealthBar filled 0.5", look);
			Assert.Contains("PlayerPositive: movie clip", look);
			Assert.Contains("Player: animation Approve", look);
			Assert.True(Play.Sounded("yummy"));
			Assert.False(Play.Sounded("yuck"));

			Host.Run(2);
			Host.Click("Chips");
			int eating = 0;
			// Of 270 frames after the chips are clicked, the eating clip is shown for about 90,
			// within 89 to 91.
			for (int i = 0; i < 270; i++)
			{
				Host.Step();
				if (Host.Describe().Contains("PlayerEating: movie clip")) eating++;
			}
			Assert.InRange(eating, 89, 91);
			Assert.Equal(-5, X("Player"), 2);
			Assert.True(Play.Sounded("yuck"));
			Assert.True(Play.Shows("HealthBar: image HealthBar filled 0"));
			Assert.Contains("PlayerWalk: sprite PlayerWalk", Host.Describe());
		}

		[Fact]
		public void CheckoutWinsAtTheGoalAndFailsBelowIt()
		{
			Open();
			Host.Click("StartButton");
			// Two apples reach the goal, so checkout wins and stores one gem both in the field and
			// in PlayerPrefs.
			Eat("Apple");
			Eat("Apple2");
			Host.Click("CheckoutButton");
			Assert.Contains("PlayerWin: movie clip", Host.Describe());
			Assert.Equal(1, StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value);
			Assert.Equal(1, PlayerPrefs.GetInt(StoreManager.KEY_GROCERY_GEMS_ACHIEVED));
			Host.Run(2.1f);
			Assert.Contains("Gem: animation Show", Host.Describe());
			// The win sound comes only after the gem has shown, in the later level-end step.
			Assert.False(Play.Sounded("win"));
			Host.Run(4);
			Assert.Contains("LevelEndText: \"" + GroceryManager.current.msgWin + "\"", Host.Describe());
			Assert.True(Play.Sounded("win"));

			Open();
			Host.Click("StartButton");
			Eat("Apple");
			Host.Click("CheckoutButton");
			Assert.Contains("PlayerFail: movie clip", Host.Describe());
			Host.Run(2.1f);
			Assert.Contains("LevelEndText: \"" + GroceryManager.current.msgFail + "\"", Host.Describe());
			Assert.True(Play.Sounded("fail"));
			// A failed checkout leaves the stored grocery gems at 0.
			Assert.Equal(0, StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value);
		}

		[Fact]
		public void EachCarDrawsItsSpeedAtEachLoop()
		{
			Open();
			var car = Host.Find("Car").GetComponent<Animator>();
			var car2 = Host.Find("Car2").GetComponent<Animator>();
			// Speeds are sampled every two seconds after a first second, once per car loop.
			Host.Run(1);
			var speeds = new float[3];
			var speeds2 = new float[3];
			for (int i = 0; i < 3; i++)
			{
				Host.Run(2);
				speeds[i] = car.GetFloat("Speed");
				speeds2[i] = car2.GetFloat("Speed");
			}
			// Each car stays in its own range, and three distinct values show that a new speed is
			// drawn at each loop.
			Assert.All(speeds, s => Assert.InRange(s, 0.5f, 2f));
			Assert.All(speeds2, s => Assert.InRange(s, 1f, 3f));
			Assert.Equal(3, speeds.Distinct().Count());
			Assert.Equal(3, speeds2.Distinct().Count());
		}

		/// <summary>
		/// Health over a sequence of meals: clamped to 0..goal after each, unclamped rebuilt from all
		/// portions, each portion past max taking its nutrient back (and making the player disapprove).
		/// </summary>
		[Fact]
		public void HealthRule()
		{
			Open();
			Host.Click("StartButton");
			var player = GroceryManager.current.player;
			var meals = new[] { "Chips", "Apple", "Apple2", "Milk", "Apple3" };
			// Clamped health adds each meal to the previous clamped value and bounds the result,
			// while unclamped sums every portion. Chips give -2 unclamped but 0 clamped. Apple
			// then gives 0 and 2. Milk raises unclamped from 2 to 3 while clamped stays 4. Apple3
			// takes 2 back from both, giving 1 and 2, with a yuck.
			var clamped = new[] { 0, 2, 4, 4, 2 };
			var unclamped = new[] { -2, 0, 2, 3, 1 };
			var feedback = new[] { "yuck", "yummy", "yummy", "yummy", "yuck" };
			for (int i = 0; i < meals.Length; i++)
			{
				Eat(meals[i]);
				Assert.Equal(clamped[i], player.clampedHealth);
				Assert.Equal(unclamped[i], player.unclampedHealth);
				Assert.Equal(clamped[i], player.health);
				// The last log line starting with the note sign is the most recent clip, which is
				// the reaction to this meal.
				Assert.Equal("♪ " + feedback[i], Host.Lines.Last(l => l.StartsWith("♪ ")));
			}
		}
	}
}
