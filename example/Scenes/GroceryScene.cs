/*
 * Builds the grocery around a GroceryManager, made before the rig so its RestartGame can be the
 * restart action. A FoodManager holds the food table, and each clickable shelf food points into it
 * by foodIndex. The player carries the animators, sounds and feedback movie clips, and a fade
 * transition carries the meal. The start button hides itself and shows the checkout button, which
 * hides itself when clicked.
 */
using GAF.Core;
using KidsApp.Core.Grocery;
using KidsApp.Core.Player;
using KidsApp.Core.Transitions;
using KidsApp.UI;
using UnityEngine;

namespace KidsApp.Example
{
	/// <summary>
	/// The grocery: a shelf of foods that the player walks to and eats, the health bar they fill,
	/// a start and a checkout button, and cars on the road behind.
	/// </summary>
	public static class GroceryScene
	{
		public static void Build()
		{
			var manager = Make.Add<GroceryManager>("GroceryManager");
			var rig = Rig.Build(manager.RestartGame);
			manager.goalNutrientThreshold = 4;
			manager.sfxWin = Make.Clip("win", 2);
			manager.sfxFail = Make.Clip("fail", 2);
			manager.gemAnimation = Make.Image("Gem", rig.ui.transform).gameObject.AddComponent<GemAnimation>();
			Make.ShowState(manager.gemAnimation.GetComponent<Animator>(), 1f);

			// The table of foods, and a shelf object a portion: Apple counts twice, the third is one too many.
			var foods = Make.Add<FoodManager>("Foods");
			foods.tag = "FoodManager";
			foods.foodData = new[]
			{
				new FoodManager.FoodData { title = "Apple", nutrient = 2, extraPortion = 1 },
				new FoodManager.FoodData { title = "Milk", nutrient = 1, extraPortion = 0 },
				new FoodManager.FoodData { title = "Chips", nutrient = -2, extraPortion = 0 },
			};
			// Arguments are name, foodIndex into foodData (Chips 2, Apple 0, Milk 1), x on the
			// shelf row and an optional stop offset; the apples get none and so no PlayerTarget.
			Food("Chips", 2, -6, 1);
			Food("Apple", 0, -4, null);
			Food("Apple2", 0, -3, null);
			Food("Apple3", 0, -2, null);
			Food("Milk", 1, 4, -1);

			var player = manager.player = Make.Add<GroceryPlayer>("Player", null, 0, -2);
			var walk = Make.Sprite("PlayerWalk", player.transform);
			// The walking animator sits on a child sprite, while the approval animator is on the
			// player object itself.
			player.animWalk = walk.gameObject.AddComponent<Animator>();
			player.animApprove = player.gameObject.AddComponent<Animator>();
			Make.ApproveStates(player.animApprove);
			player.positiveFeedback = Make.Clips("yummy");
			player.negativeFeedback = Make.Clips("yuck");
			player.audioSource = Make.Audio(player.gameObject);
			player.transitionTarget = Make.Obj("PlayerMouth", player.transform, 0, 1).transform;
			// The movie clips have 90, 30 and 60 frames and are all built inactive.
			player.gafEating = Gaf("PlayerEating", player.transform, 90);
			player.gafPositiveFeedback = Gaf("PlayerPositive", player.transform, 30);
			player.gafNegativeFeedback = Gaf("PlayerNegative", player.transform, 30);
			player.gafWin = Gaf("PlayerWin", player.transform, 60);
			player.gafFail = Gaf("PlayerFail", player.transform, 60);

			// The meal that flies from the shelf to the mouth, fading out.
			var meal = player.transition = Make.Add<FadeTransition>("Meal");
			meal.transitionCurve = Make.Curve(0.5f);
			meal.begin = Make.Add<SpriteRenderer>("MealBegin", meal.transform);
			meal.end = Make.Add<SpriteRenderer>("MealEnd", meal.transform);

			var start = Make.Button("StartButton", rig.ui.transform, manager.StartGame);
			var checkout = Make.Button("CheckoutButton", rig.ui.transform, manager.StopGame);
			start.onClick.AddListener(() => { start.gameObject.SetActive(false); checkout.gameObject.SetActive(true); });
			checkout.onClick.AddListener(() => checkout.gameObject.SetActive(false));
			// Checkout starts hidden and only appears once start has been clicked.
			checkout.gameObject.SetActive(false);

			// Name, x, minimum and maximum speed, and the length of the looping Drive state; both
			// cars run at y 3.5.
			Car("Car", -5, 0.5f, 2f, 2f);
			Car("Car2", 5, 1f, 3f, 2f);
		}

		static void Food(string name, int index, float x, float? stopX)
		{
			var food = Make.Clickable(name, null, x, 1).gameObject.AddComponent<Food>();
			food.foodIndex = index;
			if (stopX.HasValue)
				food.gameObject.AddComponent<PlayerTarget>().localStopPosition = new Vector2(stopX.Value, 0);
		}

		static GAFBakedMovieClip Gaf(string name, Transform parent, int frames)
		{
			var gaf = Make.Add<GAFBakedMovieClip>(name, parent);
			gaf.framesCount = frames;
			gaf.gameObject.SetActive(false);
			return gaf;
		}

		static void Car(string name, float x, float min, float max, float loop)
		{
			var car = Make.Sprite(name, null, x, 3.5f).gameObject.AddComponent<CarController>();
			car.minSpeed = min;
			car.maxSpeed = max;
			// Each pass of Drive ends with the ResetSpeed message.
			car.gameObject.AddComponent<Animator>().AddState("Drive", loop, true, null, "ResetSpeed");
		}
	}
}
