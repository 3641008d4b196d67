/*
 * Rig.Build assembles the shared scene furniture in a fixed order. It makes a camera with a
 * CameraFollower, an event system and the GameManager with its music and menu-sound sources. Then
 * comes a screen-space canvas whose ScreenSpaceUI gets the in-game menu, level-end dialog, health
 * bar, score indicator, message box and, when asked, the intro book, and last a second canvas for
 * the WorldSpaceUI. The GameManager exists before the canvas so the level-end exit button can be
 * bound to it. BuildMenu and BuildIntroBook each fill part of that UI, and the returned Rig hands
 * the scene the pieces it adjusts afterwards.
 */
using GAF.Core;
using KidsApp.Core;
using KidsApp.UI;
using KidsApp.UI.Dialogs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace KidsApp.Example
{
	/// <summary>
	/// What every scene from MainStreet on holds: the camera, the event system, the GameManager with
	/// its audio, the screen-space UI (in-game menu, level-end dialog, health bar, score, message box
	/// and, in MainStreet, the intro book) and the world-space UI, wired as the inspector held them.
	/// </summary>
	public class Rig
	{
		/// <summary>
		/// One mission list item is built for each name, in this order, each showing the sprite
		/// "&lt;name&gt; thumbnail" when unlocked; only GemRoom starts locked.
		/// </summary>
		public static readonly string[] Stages = { "ClothStore", "Grocery", "Home", "Maze", "Mosque", "GemRoom" };

		public Camera camera;
		public GameManager gameManager;
		public ScreenSpaceUI ui;
		public MainMenuController menu;
		/// <summary>
		/// Filled through BuildMenu's out parameter, so the scene can reach the credits button of
		/// the main menu page.
		/// </summary>
		public Button menuCredits;

		/// <summary>restart: the scene's RestartGame, where it has one.</summary>
		public static Rig Build(UnityAction restart = null, bool introBook = false)
		{
			var rig = new Rig();
			rig.camera = Make.Add<Camera>("Main Camera", null, 0, 0);
			// The MainCamera tag is what Camera.main looks for; at z -10 the camera sits in front
			// of the sprites, which the builders place at z 0.
			rig.camera.tag = "MainCamera";
			rig.camera.transform.position = new Vector3(0, 0, -10);
			var follower = rig.camera.gameObject.AddComponent<CameraFollower>();
			// Without an EventSystem in the scene, UI buttons receive no pointer or navigation
			// events.
			Make.Add<EventSystem>("EventSystem");

			var gm = rig.gameManager = Make.Add<GameManager>("GameManager");
			gm.cameraFollower = follower;
			// Music gets a 60-second placeholder clip set to loop; the menu sound source below is
			// left with no clip.
			gm.audioMusic = Make.Audio(Make.Obj("Music", gm.transform), Make.Clip("music", 60));
			gm.audioMusic.loop = true;
			gm.audioMenuSfx = Make.Audio(Make.Obj("MenuSfx", gm.transform));

			var canvas = Make.Ui("ScreenSpaceUI", null);
			canvas.AddComponent<Canvas>();
			var ui = rig.ui = canvas.AddComponent<ScreenSpaceUI>();
			gm.screenSpaceUI = ui;
			gm.btnInGameMenu = Make.Button("MenuButton", canvas.transform);

			// menuCredits is a field, so it can be passed as the out argument and is set before
			// BuildMenu returns.
			rig.menu = BuildMenu(canvas.transform, gm, restart, out rig.menuCredits);
			ui.inGameMenu = rig.menu;

			var end = ui.levelEndDialog = Make.Ui("LevelEndDialog", canvas.transform).AddComponent<LevelEndDialog>();
			end.text = Make.Text("LevelEndText", end.transform, "Well done!");
			// The level-end dialog only gets a restart button when the scene supplies a restart
			// action; the exit button is always built.
			if (restart != null) Make.Button("LevelEndRestart", end.transform, restart);
			Make.Button("LevelEndExit", end.transform, gm.OnExitToMainMenu);

			ui.healthBar = Make.Image("HealthBar", canvas.transform).gameObject.AddComponent<Bar>();
			ui.scoreIndicator = Make.Ui("ScoreIndicator", canvas.transform).AddComponent<ScoreIndicator>();
			Make.Text("ScoreText", ui.scoreIndicator.transform);

			var box = ui.messageBox = Make.Ui("MessageBox", canvas.transform).AddComponent<MessageBox>();
			// Default text, which a scene may replace, as the gem room does.
			box.text = Make.Text("MessageText", box.transform, "Collect a full set of gems to open this house.");
			box.button = Make.Button("MessageOK", box.transform);

			// Only when introBook is true does the UI get a book; otherwise ui.introBook stays
			// unset.
			if (introBook) ui.introBook = BuildIntroBook(canvas.transform);

			var world = Make.Ui("WorldSpaceUI", null);
			world.AddComponent<Canvas>();
			gm.worldSpaceUI = world.AddComponent<WorldSpaceUI>();
			return rig;
		}

		static MenuContainer Container(string name, Transform parent)
		{
			return Make.Ui(name, parent).AddComponent<MenuContainer>();
		}

		/// <summary>
		/// Builds the in-game menu as one MenuContainer per page, each with a defaultSelection
		/// button and a back button that passes its own container to OnClickBack. The main page's
		/// credits button is handed back through credits. The credits movie and its back button go
		/// straight under the canvas, outside the menu, and start inactive.
		/// </summary>
		static MainMenuController BuildMenu(Transform canvas, GameManager gm, UnityAction restart, out Button credits)
		{
			var m = Make.Ui("InGameMenu", canvas).AddComponent<MainMenuController>();
			var t = m.transform;
			m.closeOnCancelKey = true;
			m.sfxMenuClick = Make.Clip("menu-click", 0.2f);
			if (restart != null) m.OnRestart.AddListener(restart);

			var main = m.containerMainMenu = Container("MainMenu", t);
			main.defaultSelection = Make.Button("Continue", main.transform, m.OnClickContinue).gameObject;
			Make.Button("NewGame", main.transform, m.OnClickNewGame);
			Make.Button("Restart", main.transform, m.OnClickRestart);
			m.btnLoadLastGame = Make.Button("LoadLastGame", main.transform, m.OnClickLoadLastGame);
			Make.Button("MissionsButton", main.transform, m.OnClickMissions);
			Make.Button("OptionsButton", main.transform, m.OnClickOptions);
			credits = Make.Button("MenuCredits", main.transform, m.OnClickCredits);
			Make.Button("ExitToMainMenu", main.transform, m.OnClickExitToMainMenu);
			Make.Button("MainBack", main.transform, () => m.OnClickBack(m.containerMainMenu));

			var missions = m.containerMissions = Container("Missions", t);
			// The list is a child of the ScrollRect object; the cast holds because Make.Ui creates
			// its objects with a RectTransform.
			m.missionList = (RectTransform)Make.Ui("MissionList", Make.Ui("MissionScroll", missions.transform).AddComponent<ScrollRect>().transform).transform;
			foreach (var stage in Stages)
			{
				var item = Make.Image("Mission " + stage, m.missionList).gameObject.AddComponent<MissionListItem>();
				item.thumbnail = item.GetComponent<Image>();
				item.unlockedImage = Host.Sprite(stage + " thumbnail");
				item.lockedImage = Host.Sprite("locked thumbnail");
				item.missionName = stage;
				item.isLocked = stage == "GemRoom";
				// Since C# 5 each foreach pass has its own item variable, so every listener passes
				// its own list item rather than the last one.
				item.gameObject.AddComponent<Button>().onClick.AddListener(() => m.OnSelectMission(item));
			}
			missions.defaultSelection = Make.Button("MissionsBack", missions.transform, () => m.OnClickBack(m.containerMissions)).gameObject;

			var options = m.containerOptions = Container("Options", t);
			options.defaultSelection = Make.Button("VideoButton", options.transform, m.OnClickVideo).gameObject;
			Make.Button("AudioButton", options.transform, m.OnClickAudio);
			Make.Button("ControllerButton", options.transform, m.OnClickController);
			Make.Button("OptionsBack", options.transform, () => m.OnClickBack(m.containerOptions));

			var video = m.containerVideo = Container("Video", t);
			m.selectorQuality = Make.Slider("Quality", video.transform, 0);
			// The slider minimum stays at its default 0, so quality runs from 0 to 5.
			m.selectorQuality.maxValue = 5;
			m.resolutionList = (RectTransform)Make.Ui("ResolutionList", Make.Ui("Resolutions", video.transform).AddComponent<ScrollRect>().transform).transform;
			// The resolution button is a template: it lives under a Prefabs object deactivated on
			// the next line, so it never shows itself, and is kept in resolutionItem.
			var item0 = Make.Button("ResolutionItem", Make.Ui("Prefabs", t).transform);
			item0.transform.parent.gameObject.SetActive(false);
			item0.colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.yellow, disabledColor = Color.gray };
			Make.Text("ResolutionText", item0.transform);
			m.resolutionItem = item0.gameObject;
			video.defaultSelection = Make.Button("VideoApply", video.transform, () => m.OnApplyChanges(m.containerVideo)).gameObject;
			Make.Button("VideoBack", video.transform, () => m.OnClickBack(m.containerVideo));

			var audio = m.containerAudio = Container("Audio", t);
			m.selectorMusic = Make.Slider("MusicVolume", audio.transform, 1);
			// The listeners ignore the new value and pass the slider itself, so OnSliderChange has
			// to read the value from it.
			m.selectorMusic.onValueChanged.AddListener(v => m.OnSliderChange(m.selectorMusic));
			m.selectorSfx = Make.Slider("SfxVolume", audio.transform, 1);
			m.selectorSfx.onValueChanged.AddListener(v => m.OnSliderChange(m.selectorSfx));
			audio.defaultSelection = Make.Button("AudioApply", audio.transform, () => m.OnApplyChanges(m.containerAudio)).gameObject;
			Make.Button("AudioBack", audio.transform, () => m.OnClickBack(m.containerAudio));

			var controller = m.containerController = Container("Controller", t);
			controller.defaultSelection = Make.Button("ControllerBack", controller.transform, () => m.OnClickBack(m.containerController)).gameObject;

			var creditsContainer = m.containerCredits = Container("Credits", t);
			creditsContainer.defaultSelection = Make.Button("CreditsContainerBack", creditsContainer.transform, () => m.OnClickBack(m.containerCredits)).gameObject;

			var exit = m.containerConfirmExit = Container("ConfirmExit", t);
			// The "no" answer is the default selection of both confirmation pages; the answers
			// reach the controller as the strings "yes" and "no".
			exit.defaultSelection = Make.Button("QuitNo", exit.transform, () => m.OnConfirmExit("no")).gameObject;
			Make.Button("QuitYes", exit.transform, () => m.OnConfirmExit("yes"));

			var exitToMain = m.containerConfirmExitToMainMenu = Container("ConfirmExitToMainMenu", t);
			exitToMain.defaultSelection = Make.Button("ExitNo", exitToMain.transform, () => m.OnConfirmExitToMainMenu("no")).gameObject;
			Make.Button("ExitYes", exitToMain.transform, () => m.OnConfirmExitToMainMenu("yes"));

			m.gafCredits = Make.Ui("GafCredits", canvas).AddComponent<GAFBakedMovieClip>();
			m.gafCredits.framesCount = 300;
			m.gafCredits.playAutomatically = true;
			m.gafCredits.gameObject.SetActive(false);
			m.btnCreditsBack = Make.Button("CreditsBack", canvas);
			m.btnCreditsBack.gameObject.SetActive(false);
			return m;
		}

		/// <summary>
		/// Builds the intro book with its own AudioSource and three page pairs over a 30-second
		/// narration clip. Pair i shows "page 2i+1" on the right and "page 2i+2" on the left, and
		/// starts audioOffset = 5 + 10i seconds in. So pair 0 gets pages 1 and 2 at 5 s, and pair 2
		/// gets pages 5 and 6 at 25 s.
		/// </summary>
		static IntroBook BuildIntroBook(Transform canvas)
		{
			var bookObject = Make.Ui("IntroBook", canvas);
			bookObject.AddComponent<AudioSource>();
			var book = bookObject.AddComponent<IntroBook>();
			book.btnIntro = Make.Button("IntroButton", bookObject.transform);
			book.pnlPage = (RectTransform)Make.Ui("BookPanel", bookObject.transform).transform;
			book.cover = Make.Image("Cover", book.pnlPage).gameObject.AddComponent<CanvasGroup>();
			book.pagePair = Make.Ui("PagePair", book.pnlPage).AddComponent<CanvasGroup>();
			book.rightPage = Make.Image("RightPage", book.pagePair.transform);
			book.leftPage = Make.Image("LeftPage", book.pagePair.transform);
			book.btnNext = Make.Button("BookNext", book.pnlPage);
			book.btnPrev = Make.Button("BookPrev", book.pnlPage);
			Make.Button("BookBack", book.pnlPage, book.OnBackButtonClicked);
			book.narratorAudio = Make.Clip("narration", 30);
			book.pageData = new IntroBook.PagePairData[3];
			for (int i = 0; i < book.pageData.Length; i++)
			{
				book.pageData[i].rightPage = Host.Sprite("page " + (2 * i + 1));
				book.pageData[i].leftPage = Host.Sprite("page " + (2 * i + 2));
				book.pageData[i].audioOffset = 5 + i * 10;
			}
			return book;
		}
	}
}
