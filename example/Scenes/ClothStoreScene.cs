/*
 * Builds the cloth store around one ClothStoreManager: two players (boy with shirt and trousers,
 * girl with dress, shoes and scarf), one shelf for each of their body parts, three selection
 * dialogs and a stopwatch. The dialogs are chained through their onHide events. Hiding the player
 * dialog shows the location dialog, hiding that shows the difficulty dialog, and hiding that calls
 * StartGame. Location indexes tie the pieces together: a location button's index is the id it
 * selects and the properLocation of the shelf cloth at that index.
 */
using KidsApp.Core.ClothStore;
using KidsApp.Core.Transitions;
using KidsApp.UI;
using KidsApp.UI.Dialogs;
using Sh.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.Example
{
	/// <summary>
	/// The cloth store: choose boy or girl, a location and easy or hard, then dress the player from
	/// its shelves (one a body part, a cloth a location on each, the girl's scarf shelf holding the
	/// chador for the mosque) before the stopwatch runs out in hard mode.
	/// </summary>
	public static class ClothStoreScene
	{
		/// <summary>
		/// The order matters: index 2, Mosque, is the slot where the scarf shelf puts the chador.
		/// </summary>
		public static readonly string[] Locations = { "School", "Bedroom", "Mosque", "Playground" };
		/// <summary>
		/// Parallel to Colors: variety c takes its icon sprite from ColorNames[c] and its tints
		/// from Colors[c].
		/// </summary>
		static readonly string[] ColorNames = { "red", "green", "blue" };
		static readonly Color[] Colors = { Color.red, Color.green, Color.blue };

		public static void Build()
		{
			// The manager exists before Rig.Build so its RestartGame can be handed over as the
			// restart action.
			var manager = Make.Add<ClothStoreManager>("ClothStoreManager");
			var rig = Rig.Build(manager.RestartGame);
			var ui = rig.ui.transform;
			manager.sfxWin = Make.Clip("win", 2);
			manager.sfxFail = Make.Clip("fail", 2);
			manager.background = Make.Sprite("Background");
			manager.screenFlashImage = Make.Image("ScreenFlash", ui);
			// White at alpha 0, so the flash starts invisible.
			manager.screenFlashImage.color = new Color(1, 1, 1, 0);
			manager.players = new[]
			{
				Player("Boy", manager.transform, "Shirt", 1f, "Trousers", -1.5f),
				Player("Girl", manager.transform, "Dress", 0.5f, "Shoes", -2.5f, "Scarf", 2.5f),
			};

			var player = manager.dlgPlayer = Dialog<PlayerDialog>("PlayerDialog", ui, "ShowSelectPlayerDialog");
			player.btnBoy = Make.Button("Boy", player.transform);
			player.btnBoy.onClick.AddListener(() => player.OnSelectPlayer(player.btnBoy));
			player.btnGirl = Make.Button("Girl", player.transform);
			player.btnGirl.onClick.AddListener(() => player.OnSelectPlayer(player.btnGirl));

			var location = manager.dlgLocation = Dialog<LocationDialog>("LocationDialog", ui, "ShowSelectLocationDialog");
			// Turned off here, for the difficulty dialog and for the stopwatch, but left as it is
			// for the player dialog.
			location.autoStartUpDelay.enabled = false;
			location.locationsButton = new Button[4];
			location.gemsIcon = new RectTransform[4];
			location.locationsBackground = new Sprite[4];
			location.enabledGemIcons = new bool[4];
			for (int i = 0; i < 4; i++)
			{
				// A copy for each pass: the lambdas would otherwise all share i, and once the loop
				// ends every button would select location 4.
				int id = i;
				location.locationsButton[i] = Make.Button(Locations[i], location.transform, () => location.OnSelectLocation(id));
				location.locationsButton[i].gameObject.AddComponent<LayoutElement>();
				location.gemsIcon[i] = Make.Image(Locations[i] + "Gem", location.transform).transform as RectTransform;
				// Gem icons sit in a row 100 units apart at y 300: x 0, 100, 200 and 300.
				location.gemsIcon[i].anchoredPosition = new Vector2(100 * i, 300);
				location.locationsBackground[i] = Host.Sprite(Locations[i] + "Background");
			}
			location.gemIconEnabled = Host.Sprite("GemEarned");
			location.gemIconDisabled = Host.Sprite("GemSlot");
			var gem = Make.Image("Gem", location.transform).gameObject.AddComponent<GemAnimation>();
			gem.GetComponent<Animator>().AddState("ShowGem", 2f, false, "Show");
			location.gemAnimation = gem;

			var difficulty = manager.dlgDifficulty = Dialog<DifficultyDialog>("DifficultyDialog", ui, "ShowDifficultyDialog");
			difficulty.autoStartUpDelay.enabled = false;
			difficulty.buttons = new[]
			{
				Make.Button("Easy", difficulty.transform, () => difficulty.OnSelect(DifficultyDialog.DIFFICULTY_EASY)),
				Make.Button("Hard", difficulty.transform, () => difficulty.OnSelect(DifficultyDialog.DIFFICULTY_HARD)),
			};

			player.onHide.AddListener(location.Show);
			location.onHide.AddListener(difficulty.ShowDialog);
			difficulty.onHide.AddListener(manager.StartGame);

			var watch = manager.stopwatch = Make.Ui("Stopwatch", ui).AddComponent<Stopwatch>();
			watch.autoStartUpDelay.enabled = false;
			var watchAnim = watch.GetComponent<Animator>();
			// The stopwatch's show state ends with the StartTiming message. The Blink and Steady
			// states are built by hand, without the Blink bool that Make.BlinkStates also switches
			// on.
			watchAnim.AddState("ShowStopwatch", 1f, false, "Show", "StartTiming");
			watchAnim.AddState("Blink", 0.5f, true, "Blink");
			watchAnim.AddState("Steady", 0, false, "!Blink");
			watch.rootTransform = Make.Image("StopwatchFace", watch.transform).transform as RectTransform;
			watch.text = Make.Text("StopwatchDigits", watch.rootTransform);
			watch.audioSource = Make.Audio(watch.gameObject);
			watch.sfxHurryUp = Make.Clip("hurry-up", 1);
			watch.sfxAlarm = Make.Clip("alarm", 1);
			watch.sfxTimesUp = Make.Clip("times-up", 2);
		}

		/// <summary>A dialog whose show state carries the name its script checks and whose hide state ends with OnHide.</summary>
		static T Dialog<T>(string name, Transform parent, string showState) where T : MonoBehaviour
		{
			var dialog = Make.Ui(name, parent).AddComponent<T>();
			Make.DialogStates(dialog.GetComponent<Animator>(), showState);
			return dialog;
		}

		/// <summary>A player with its body parts (name, height, …), and a shelf a part in a column on the left.</summary>
		static ClothStorePlayer Player(string name, Transform parent, params object[] parts)
		{
			var p = Make.Sprite(name + "Player", parent, 3, 0).gameObject.AddComponent<ClothStorePlayer>();
			var anim = p.GetComponent<Animator>();
			Make.ApproveStates(anim);
			p.audioSource = Make.Audio(p.gameObject);
			p.sfxApprove = Make.Clip("approve", 1);
			p.sfxDisapprove = Make.Clip("disapprove", 1);
			// Parts come as name, height pairs: the boy's four arguments give two parts, the
			// girl's six give three.
			p.bodyParts = new BodyPart[parts.Length / 2];
			p.regals = new Regal[parts.Length / 2];
			for (int i = 0; i < p.bodyParts.Length; i++)
			{
				var part = (string)parts[2 * i];
				// The height must be passed as a float: unboxing a boxed int as float throws
				// InvalidCastException.
				var target = p.bodyParts[i] = Make.Clickable<BodyPart>(part, p.transform, 0, (float)parts[2 * i + 1], 1.5f, 1.5f);
				target.partName = part;
				// Shelves stand 2.5 apart from x -7.5 (-7.5, -5, -2.5) under the manager, not the
				// player; the first part's shelf gets three colours, the others two.
				p.regals[i] = Shelf(part, parent, -7.5f + 2.5f * i, target, i == 0 ? 3 : 2);
			}
			return p;
		}

		/// <summary>A shelf of one cloth a location (the scarf's mosque one is the chador), its preview below and its palette under that.</summary>
		static Regal Shelf(string part, Transform parent, float x, BodyPart target, int colors)
		{
			var regal = Make.Add<Regal>(part + "Shelf", parent, x, 0);
			var t = regal.transform;
			regal.target = target;
			regal.clothes = new Regal.ClothEntity[4];
			for (int i = 0; i < 4; i++)
			{
				var cloth = regal.clothes[i] = new Regal.ClothEntity();
				// Only the scarf's Mosque slot is the chador; the other cloths are named part plus
				// location, such as ShirtSchool.
				cloth.isChador = part == "Scarf" && i == 2;
				cloth.name = cloth.isChador ? "Chador" : part + Locations[i];
				// The location index as a string, "0" to "3".
				cloth.properLocation = i.ToString();
				// Cloths stack down the shelf at y 3.5, 2, 0.5 and -1.
				cloth.sideview = Make.Clickable(cloth.name, t, 0, 3.5f - 1.5f * i, 1.2f, 1.2f);
				cloth.varieties = new Regal.ClothEntity.VarietyDescriptor[colors];
				for (int c = 0; c < colors; c++)
				{
					cloth.varieties[c] = new Regal.ClothEntity.VarietyDescriptor
					{
						previewSprite = Host.Sprite(cloth.name), previewTint = Colors[c], previewHighlight = Color.gray,
						wornSprite = Host.Sprite(cloth.name + " worn"), wornTint = Colors[c], wornHighlight = Color.gray,
						iconSprite = Host.Sprite(ColorNames[c]), iconTint = Colors[c], iconHighlight = Color.gray,
					};
				}
			}
			regal.preview = Make.Clickable(part + "Preview", t, 0, -2.5f, 1.2f, 1.2f);
			regal.colorPicker = Make.Add<ColorPicker>(part + "Colors", t, 0, -4f);
			regal.colorPicker.defaultIcon = Host.Sprite("ColorSlot");
			// The palette always has three slots, even on shelves whose cloths have two varieties;
			// they sit at x -0.8, 0 and 0.8.
			regal.colorPicker.slots = new Selectable[3];
			for (int c = 0; c < 3; c++)
				regal.colorPicker.slots[c] = Make.Clickable(part + "Color" + (c + 1), regal.colorPicker.transform, 0.8f * (c - 1), 0, 0.7f, 0.7f);
			var flight = regal.wearingTransition = Make.Add<FadeTransition>(part + "Flight", t);
			// The cloth's flight to the body part follows a 0-to-1 curve of half a second.
			flight.transitionCurve = Make.Curve(0.5f);
			flight.begin = Make.Add<SpriteRenderer>(part + "FlightBegin", flight.transform);
			flight.end = Make.Add<SpriteRenderer>(part + "FlightEnd", flight.transform);
			return regal;
		}
	}
}
