/*
 * Covers the MainStreet hub and its menus. The splash leads into the street. Houses zoom in before
 * loading their stage, the gem house stays locked until a gem set is saved, and exiting a stage
 * zooms back out. The tests also cover pause through Cancel or the menu button, audio and video
 * options with apply and back, the missions list, new game, exit and quit confirmations, credits,
 * the narrated intro book, and how gems across all games add up to sets. Street gives a scene
 * whose settling second has passed, so clicks are open.
 */
using System.Linq;
using KidsApp.Core;
using KidsApp.Example;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class StreetTests
	{
		/// <summary>The street after its settling second, clicks open.</summary>
		static void Street()
		{
			Play.Start("MainStreet");
			Host.Run(1.1f);
		}

		static bool Shown(string name) { return Host.Find(name) != null; }
		/// <summary>
		/// The first described line names the loaded scene as "scene: &lt;name&gt;".
		/// </summary>
		static string Scene { get { return Host.Describe().Split('\n')[0].Trim(); } }
		static float Music { get { return GameManager.Current.audioMusic.volume; } }

		/// <summary>
		/// Opens the in-game menu, then clicks each button in order.
		/// </summary>
		static void Menu(params string[] buttons)
		{
			Host.Click("MenuButton");
			foreach (var b in buttons) Host.Click(b);
		}

		[Fact]
		public void SplashLoadsTheStreetAndClicksOpenASecondLater()
		{
			Play.Start("Splash");
			// The street is loaded within 3.2 seconds, but its buttons appear only a second later.
			Host.Run(3.2f);
			Assert.Equal("scene: MainStreet", Scene);
			Assert.False(Shown("CreditsButton"));
			Host.Run(1);
			Assert.True(Shown("CreditsButton"));
			Assert.True(Shown("IntroButton"));
		}

		[Fact]
		public void AHouseZoomsInThenItsStageLoads()
		{
			Street();
			Host.Click("Grocery");
			Host.Run(0.5f);
			// Half a second in, the camera is mid-zoom toward the house: size between 2.1 and 4.5
			// and already left of x = -1.
			Assert.InRange(Camera.main.orthographicSize, 2.1f, 4.5f);
			Assert.True(Camera.main.transform.position.x < -1);
			Host.Run(4);
			Assert.Equal("scene: Grocery", Scene);
		}

		[Fact]
		public void TheLockedGemHouseShowsTheMessageBoxWhichOkOrCancelCloses()
		{
			Street();
			Host.Click("GemRoom");
			Assert.True(Play.Shows("MessageText: \"Collect a full set of gems to open this house.\""));
			Assert.True(Shown("GemRoomPadlock"));
			// While the message box is open, a house click behind it does not zoom the camera. OK
			// closes the box and unlocks clicks.
			Host.Click("Grocery");
			Host.Run(0.5f);
			Assert.Equal(5, Camera.main.orthographicSize);
			Host.Click("MessageOK");
			Assert.False(Shown("MessageBox"));
			Assert.False(Selectable.isClickLocked);

			Host.Click("GemRoom");
			// Cancel closes the message box without opening the pause menu.
			Host.PressButton("Cancel");
			Assert.False(Shown("MessageBox"));
			Assert.False(Shown("Continue"));
		}

		[Fact]
		public void WithAGemSetSavedTheGemHouseIsOpen()
		{
			Play.Start();
			// The set is saved before the street loads, so its padlock is never shown.
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value = 1;
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Save();
			Host.LoadScene("MainStreet");
			Host.Run(1.1f);
			Assert.False(Shown("GemRoomPadlock"));
			Host.Click("GemRoom");
			Host.Run(4);
			Assert.Equal("scene: GemRoom", Scene);
		}

		[Fact]
		public void ExitingAStageZoomsBackOutFromItsHouse()
		{
			Street();
			Host.Click("Maze");
			Host.Run(4);
			Assert.Equal("scene: Maze", Scene);
			Host.PressButton("Cancel");
			Host.Click("ExitToMainMenu");
			Host.Click("ExitYes");
			Host.Step();
			Assert.Equal("scene: MainStreet", Scene);
			// Back on the street, the camera starts zoomed on the stage's house at size 2. Over
			// four seconds it zooms out to near size 5 and near x = 0.
			Assert.Contains("Main Camera: view at (1.5, 0), size 2.0", Host.Describe());
			Host.Run(4);
			Assert.True(Camera.main.orthographicSize > 4.8f);
			Assert.InRange(Camera.main.transform.position.x, -0.1f, 0.3f);
		}

		[Fact]
		public void CancelOrTheMenuButtonPausesAndCancelOrContinueResumes()
		{
			Street();
			Host.PressButton("Cancel");
			// Pausing stops time (timeScale 0) and locks clicks; Cancel again restores both.
			Assert.Equal(0, Time.timeScale);
			Assert.True(Selectable.isClickLocked);
			Assert.True(Shown("Continue"));
			Host.PressButton("Cancel");
			Assert.Equal(1, Time.timeScale);
			Assert.False(Shown("Continue"));

			Menu();
			Assert.Equal(0, Time.timeScale);
			// The menu button is hidden while the menu is open and returns on Continue.
			Assert.False(Shown("MenuButton"));
			Host.Click("Continue");
			Assert.Equal(1, Time.timeScale);
			Assert.False(Selectable.isClickLocked);
			Assert.True(Shown("MenuButton"));

			// A stage whose menu button is left unassigned still pauses and resumes.
			Play.Start();
			// Here the Maze stage is built with no menu button assigned, and Cancel still pauses
			// while Continue resumes.
			Host.Build(() => { MazeScene.Build(); Host.Find("GameManager").GetComponent<GameManager>().btnInGameMenu = null; });
			Host.Step();
			Host.PressButton("Cancel");
			Assert.Equal(0, Time.timeScale);
			Host.Click("Continue");
			Assert.Equal(1, Time.timeScale);
		}

		[Fact]
		public void AVolumeSliderIsHeardAtOnceSavedOnApplyAndUndoneOnBack()
		{
			Street();
			Menu("OptionsButton", "AudioButton");
			// The slide is heard at once, and Apply is what stores it.
			Program.Run("slide", "MusicVolume 0.4");
			Assert.Equal(0.4f, Music);
			Host.Click("AudioApply");
			Assert.Equal(0.4f, PlayerPrefs.GetFloat(StoreManager.KEY_AUDIO_MUSIC));

			Host.Click("AudioButton");
			Program.Run("slide", "MusicVolume 0.9");
			Assert.Equal(0.9f, Music);
			// Back restores the last applied 0.4 both live and in storage, dropping the unapplied
			// 0.9.
			Host.Click("AudioBack");
			Assert.Equal(0.4f, Music);
			Assert.Equal(0.4f, PlayerPrefs.GetFloat(StoreManager.KEY_AUDIO_MUSIC));
		}

		[Fact]
		public void VideoAppliesTheQualityAndHighlightsTheResolutionPicked()
		{
			Street();
			Menu("OptionsButton", "VideoButton");
			Program.Run("slide", "Quality 4");
			Host.Click("VideoApply");
			// The quality level changes on Apply.
			Assert.Equal(4, QualitySettings.GetQualityLevel());

			Host.Click("VideoButton");
			Program.Run("click", "1920 * 1080");
			var lines = Host.Describe().Split('\n').Select(l => l.Trim()).ToList();
			// A resolution's item is described on the line just above its text. That item must be
			// tinted, and it must be the only tinted one.
			var item = lines[lines.IndexOf("ResolutionText: \"1920 * 1080\"") - 1];
			Assert.Contains("tinted", item);
			Assert.Single(lines, l => l.Contains("tinted") && l.StartsWith("ResolutionItem"));
			Assert.Equal(1920, Screen.currentResolution.width);
		}

		[Fact]
		public void AListedMissionLoadsAndTheLockedOneDoesNothing()
		{
			Street();
			// The GemRoom mission is locked, so the click leaves the street and the missions list
			// in place.
			Menu("MissionsButton", "Mission GemRoom");
			Assert.Equal("scene: MainStreet", Scene);
			Assert.True(Shown("MissionsBack"));
			Host.Click("Mission Home");
			Host.Step();
			Assert.Equal("scene: Home", Scene);
			// Loading a mission from the paused menu restores normal time.
			Assert.Equal(1, Time.timeScale);
			Host.Run(4.5f);
			Assert.True(Shown("Greeting"));
		}

		[Fact]
		public void NewGameClearsTheGemsAndExitAndQuitAskFirst()
		{
			Play.Start();
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value = 1;
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Save();
			StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value = 3;
			StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Save();
			Host.LoadScene("MainStreet");
			Host.Run(1.1f);
			// New game zeroes every stored gem and closes the menu.
			Menu("NewGame");
			Assert.Equal(0, PlayerPrefs.GetInt(StoreManager.KEY_ACHIEVED_ALL_GEMS));
			Assert.Equal(0, PlayerPrefs.GetInt(StoreManager.KEY_GROCERY_GEMS_ACHIEVED));
			Assert.False(Shown("Continue"));

			Menu("ExitToMainMenu");
			Assert.True(Shown("ExitYes"));
			// No on the exit prompt returns to the menu. MainBack then asks before quitting, and
			// only Yes requests the quit.
			Host.Click("ExitNo");
			Assert.True(Shown("Continue"));
			Host.Click("MainBack");
			Assert.True(Shown("QuitYes"));
			Assert.False(Host.QuitRequested);
			Host.Click("QuitYes");
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void CreditsPlayWithClicksLockedUntilBackOrCancel()
		{
			Street();
			Host.Click("CreditsButton");
			Assert.True(Play.Shows("GafCredits: movie clip at frame 1 of 300"));
			Assert.True(Selectable.isClickLocked);
			Assert.False(Shown("Continue"));
			Host.Run(1);
			// One second moves the credits from frame 1 to frame 31, so they play 30 frames a
			// second.
			Assert.True(Play.Shows("GafCredits: movie clip at frame 31 of 300"));
			Host.Click("CreditsBack");
			Assert.False(Shown("GafCredits"));
			Assert.False(Selectable.isClickLocked);

			Menu("MenuCredits");
			Assert.True(Shown("GafCredits"));
			// Credits opened from the menu close on Cancel straight back to the game with its menu
			// button, not to the pause menu.
			Host.PressButton("Cancel");
			Assert.False(Shown("GafCredits"));
			Assert.True(Shown("MenuButton"));
		}

		[Fact]
		public void TheIntroBookTurnsWithTheNarrationAndByHand()
		{
			Street();
			Host.Click("IntroButton");
			Assert.True(Play.Shows("Cover: image Cover"));
			Assert.True(Play.Sounded("narration"));
			// The narration lowers the music to 0.25, and closing the book returns it to 1.
			Assert.Equal(0.25f, Music);
			Host.Run(6);
			Assert.True(Play.Shows("Cover: image Cover, alpha 0"));
			Assert.True(Play.Shows("RightPage: image page 1"));
			Host.Run(11);
			// The narration turns pages by itself: page 1 after six seconds, page 3 eleven seconds
			// later.
			Assert.True(Play.Shows("RightPage: image page 3"));
			Host.Click("BookNext");
			Host.Run(1);
			// Each hand turn moves by a spread of two pages, from 3 to 5 and back again.
			Assert.True(Play.Shows("RightPage: image page 5"));
			Host.Click("BookPrev");
			Host.Run(1);
			Assert.True(Play.Shows("RightPage: image page 3"));
			Host.Click("BookBack");
			Assert.False(Shown("Cover"));
			Assert.Equal(1f, Music);

			// Closed while a page still fades: the narration stays off.
			Host.Click("IntroButton");
			Host.Click("BookNext");
			Host.Click("BookBack");
			Host.Run(1);
			Assert.False(Host.Find("IntroBook").GetComponent<AudioSource>().isPlaying);
		}

		[Fact]
		public void TenGemsAcrossTheGamesMakeASetAndClearThem()
		{
			Street();
			StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value = 4;
			StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.SaveIfChanged();
			StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value = "101";
			StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.SaveIfChanged();
			StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.Value = 3;
			StoreManager.FIELD_SVG_MAZE_GEMS_ACHIEVED.SaveIfChanged();
			// Grocery 4, two set flags in "101" and maze 3 make 9 gems, which is not yet a set.
			Assert.Equal(0, PlayerPrefs.GetInt(StoreManager.KEY_ACHIEVED_ALL_GEMS));
			StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.Value = 1;
			StoreManager.FIELD_SVG_HOME_GEMS_ACHIEVED.SaveIfChanged();
			// The home gem makes 10, so a set is stored and every game's gems are cleared to 0 or
			// "".
			Assert.Equal(1, PlayerPrefs.GetInt(StoreManager.KEY_ACHIEVED_ALL_GEMS));
			Assert.Equal(0, PlayerPrefs.GetInt(StoreManager.KEY_GROCERY_GEMS_ACHIEVED));
			Assert.Equal("", PlayerPrefs.GetString(StoreManager.KEY_MOSQUE_GEMS_ACHIEVED));

			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value = 4;
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Save();
			StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.Value = 10;
			StoreManager.FIELD_SVG_GROCERY_GEMS_ACHIEVED.SaveIfChanged();
			// With the set count already at 4, another ten gems do not raise it.
			Assert.Equal(4, PlayerPrefs.GetInt(StoreManager.KEY_ACHIEVED_ALL_GEMS));
		}
	}
}
