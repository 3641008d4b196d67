/*
 * Builds home around a HomeManager made last, after the player, two rooms, doors, intro, items and
 * stopwatch it is given. The rooms sit 40 units apart and are joined by a pair of doors that name
 * each other as target. Objectives are matched by name: every item's objective string and every
 * requirement must equal the name of an entry in manager.objectives. Those entries chain DropBag,
 * ChangeClothes, then WatchTV or BrushTeeth, DryFace and Sleep. The stopwatch starts the game when
 * timing starts, and both its time-out and the bed stop it.
 */
using GAF.Core;
using KidsApp.Core.Home;
using KidsApp.Core.Player;
using KidsApp.Core.Transitions;
using KidsApp.UI;
using UnityEngine;
using UnityEngine.Events;

namespace KidsApp.Example
{
	/// <summary>
	/// Home: a hall and a bedroom joined by a door each way. The intro walks the player in to greet
	/// or nag; then the bag goes on its hook (hall), the home clothes on (wardrobe, bedroom), the TV
	/// may be watched (hall), the teeth get brushed and the face dried at the sink (a multi-item:
	/// toothbrush, then towel), and the bed ends the day while the stopwatch runs.
	/// </summary>
	public static class HomeScene
	{
		public static void Build()
		{
			// The restart lambda reads manager when it runs, not now, so it works only once
			// manager is assigned further down; calling it earlier throws NullReferenceException.
			HomeManager manager = null;
			var rig = Rig.Build(() => manager.RestartGame());
			var ui = rig.ui.transform;

			var player = Make.Add<HomePlayer>("HomePlayer", null, 0, -2);
			// The school clothes double as the walking animator; the home clothes start hidden.
			player.animSchoolCloth = player.animWalk = Cloth("SchoolCloth", player.transform);
			player.animHomeCloth = Cloth("HomeCloth", player.transform);
			player.animHomeCloth.gameObject.SetActive(false);
			player.animApprove = player.gameObject.AddComponent<Animator>();
			Make.ApproveStates(player.animApprove);
			player.positiveFeedback = Make.Clips("well-done");
			player.negativeFeedback = Make.Clips("try-again");
			player.audioSource = Make.Audio(player.gameObject);

			var hall = Room("Hall", 0);
			var bedroom = Room("Bedroom", 40);
			// Doors at x 9 and -9 in their rooms, each naming the other as target; the hall door
			// is the hall's default.
			var hallDoor = Door("HallDoor", hall, 9);
			var bedroomDoor = Door("BedroomDoor", bedroom, -9);
			hallDoor.targetDoor = bedroomDoor;
			bedroomDoor.targetDoor = hallDoor;
			hall.defaultDoor = hallDoor;

			var intro = Make.Add<HomeIntro>("Intro", hall.transform);
			intro.stopPosition = Make.Obj("IntroStop", intro.transform, 3, -2.5f).transform;
			intro.greeting = Make.Clickable("Greeting", intro.transform, 2, 2.5f, 1.5f, 1).gameObject.AddComponent<HomeItem>();
			intro.greeting.objective = "Greet";
			intro.nagging = Make.Clickable("Nagging", intro.transform, 4, 2.5f, 1.5f, 1).gameObject.AddComponent<HomeItem>();
			intro.nagging.objective = "Nag";
			intro.sfxGreeting = Make.Clip("greeting-speech", 2);
			intro.sfxNagging = Make.Clip("nagging-speech", 2);

			var bagHook = Item("BagHook", hall.transform, -3, 0, "DropBag");
			bagHook.endTransitionSpriteRend = Make.Sprite("HungBag", bagHook.transform);
			bagHook.transition = Make.Add<FadeTransition>("BagTransition", hall.transform);
			bagHook.transition.begin = Make.Sprite("BagInHand", bagHook.transition.transform);
			bagHook.transition.end = Make.Sprite("BagOnHook", bagHook.transition.transform);
			bagHook.transition.transitionCurve = Make.Curve(0.5f);

			// The TV takes a 2 by 1.5 collider; its GAF show is built inactive.
			var tv = Item("TV", hall.transform, -7, 0.5f, "WatchTV", 2, 1.5f);
			var show = Make.Add<GafAudioVideo>("TvShow", tv.transform);
			show.autoPlay = true;
			show.videoClip = show.gameObject.AddComponent<GAFBakedMovieClip>();
			show.videoClip.framesCount = 90;
			show.audioClip = Make.Clip("tv-sound", 3);
			show.audioSource = Make.Audio(show.gameObject);
			show.gameObject.SetActive(false);

			Item("Wardrobe", bedroom.transform, -5, 0, "ChangeClothes");
			// The sink's own objective is empty; its two parts carry BrushTeeth and DryFace.
			var sink = Item<HomeMultiItem>("Sink", bedroom.transform, 1, 0, "");
			sink.items = new[] { Part("Toothbrush", sink, "BrushTeeth"), Part("Towel", sink, "DryFace") };
			var bed = Item("Bed", bedroom.transform, 6, 0, "Sleep", 3, 1);

			manager = Make.Add<HomeManager>("HomeManager");
			manager.tag = "HomeManager";
			manager.player = player;
			manager.rooms = new[] { hall, bedroom };
			manager.defaultRoom = hall;
			manager.gafWatchingTV = show.videoClip;
			manager.sfxWin = Make.Clip("win", 2);
			manager.sfxFail = Make.Clip("fail", 2);
			manager.cameraFadeImage = Make.Image("CameraFade", ui);
			manager.gemAnimation = Make.Image("HomeGem", ui).gameObject.AddComponent<GemAnimation>();
			Make.ShowState(manager.gemAnimation.GetComponent<Animator>(), 1f);

			var watch = manager.stopwatch = Make.Ui("Stopwatch", ui).AddComponent<Stopwatch>();
			// Two minutes of timing, started by the StartTiming message at the end of the
			// one-second Show state.
			watch.duration = 120;
			watch.rootTransform = (RectTransform)Make.Image("StopwatchFace", watch.transform).transform;
			watch.text = Make.Text("StopwatchTime", watch.rootTransform);
			watch.audioSource = Make.Audio(watch.gameObject);
			watch.sfxHurryUp = Make.Clip("hurry-up", 1);
			watch.sfxAlarm = Make.Clip("alarm", 0.5f);
			watch.sfxTimesUp = Make.Clip("times-up", 1);
			Make.ShowState(watch.GetComponent<Animator>(), 1f, "StartTiming");
			watch.onTimingStarted.AddListener(manager.StartGame);
			watch.onTimesUp.AddListener(manager.StopGame);

			// Arguments are name, approve delay, done action, extra done action and required
			// objectives. WatchTV, for example, requires ChangeClothes, which requires DropBag.
			// The lambdas read manager, already assigned at this point.
			manager.objectives = new[]
			{
				Objective("Greet"),
				Objective("Nag"),
				Objective("DropBag", 0, manager.DropSchoolBag, () => manager.BlinkDoorArrow(hallDoor)),
				Objective("ChangeClothes", 0.5f, manager.PutOnHomeCloth, () => manager.BlinkDoorArrowInterruptive(bedroomDoor), "DropBag"),
				Objective("WatchTV", 0, () => manager.PlayGaf(show), () => manager.BlinkDoorArrowInterruptive(hallDoor), "ChangeClothes"),
				Objective("BrushTeeth", 0, manager.BrushTeeth, null, "ChangeClothes"),
				Objective("DryFace", 0, null, null, "BrushTeeth"),
				Objective("Sleep", 0, null, null, "DryFace"),
			};
			// Nag, the second entry, is the one objective marked bad.
			manager.objectives[1].isBad = true;
			bed.onInteract.AddListener(manager.StopGame);
		}

		static Animator Cloth(string name, Transform player)
		{
			return Make.Sprite(name, player, 0, 1).gameObject.AddComponent<Animator>();
		}

		/// <summary>
		/// A room at x, with camera constraints 3 units on either side and a floor at y -3. The
		/// floor is moved one unit along z, further from the camera at z -10, and has a 24 by 2
		/// collider.
		/// </summary>
		static Room Room(string name, float x)
		{
			var room = Make.Add<Room>(name, null, x, 0);
			room.virtualZ = -2;
			room.cameraConstraintLeft = Make.Obj(name + "CameraLeft", room.transform, -3, 0).transform;
			room.cameraConstraintRight = Make.Obj(name + "CameraRight", room.transform, 3, 0).transform;
			var floor = Make.Sprite(name + "Floor", room.transform, 0, -3);
			floor.transform.localPosition += Vector3.forward;
			floor.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(24, 2);
			return room;
		}

		static Door Door(string name, Room room, float x)
		{
			var door = Make.Clickable(name, room.transform, x, 0, 2, 4).gameObject.AddComponent<Door>();
			// The stop point is one unit on the room's side of the door: the hall door at x 9 gets
			// -1, the bedroom door at x -9 gets +1, both at y -2.
			door.gameObject.AddComponent<PlayerTarget>().localStopPosition = new Vector2(-Mathf.Sign(x), -2);
			door.arrowAnim = Make.Sprite(name + "Arrow", door.transform, 0, 2.5f).gameObject.AddComponent<Animator>();
			// Each room keeps only the door made last for it; here every room gets exactly one.
			room.doors = new[] { door };
			return door;
		}

		static HomeItem Item(string name, Transform room, float x, float y, string objective, float w = 1, float h = 1)
		{
			return Item<HomeItem>(name, room, x, y, objective, w, h);
		}

		/// <summary>
		/// Every item gets a w by h collider and a blink animator that Make.BlinkStates sets
		/// blinking from the start.
		/// </summary>
		static T Item<T>(string name, Transform room, float x, float y, string objective, float w = 1, float h = 1) where T : HomeItem
		{
			var r = Make.Sprite(name, room, x, y);
			r.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
			var item = r.gameObject.AddComponent<T>();
			item.objective = objective;
			item.animBlink = Make.BlinkStates(r.gameObject.AddComponent<Animator>());
			return item;
		}

		/// <summary>
		/// A part is a bare HomeItem child, with no sprite or collider of its own.
		/// </summary>
		static HomeItem Part(string name, HomeItem multi, string objective)
		{
			var part = Make.Add<HomeItem>(name, multi.transform);
			part.objective = objective;
			return part;
		}

		/// <summary>
		/// With no requirements given, params makes requirements an empty array, not null. Each
		/// objective gets a fresh UnityEvent, with done added before alsoDone.
		/// </summary>
		static HomeManager.Objective Objective(string name, float approveDelay = 0, UnityAction done = null, UnityAction alsoDone = null, params string[] requirements)
		{
			var o = new HomeManager.Objective { name = name, approveDelay = approveDelay, requirements = requirements, onDone = new UnityEvent() };
			if (done != null) o.onDone.AddListener(done);
			if (alsoDone != null) o.onDone.AddListener(alsoDone);
			return o;
		}
	}
}
