/*
 * Plays the clothing-store scene through the host. Each test starts the scene with Play.Start,
 * chooses a player, a location and a difficulty, then clicks named objects and advances time. It
 * then checks Host.Describe lines, the sounds heard and the saved gem field. Choose and Dress
 * bundle click-and-wait sequences whose pauses let dialogs and previews finish.
 */
using KidsApp.Core.ClothStore;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class ClothStoreTests
	{
		/// <summary>Picks a player, a location and a difficulty once each dialog has fully shown.</summary>
		static void Choose(string player, string location, string difficulty)
		{
			// 1.6 s is past the 1.2 s at which the first test still finds the player buttons not
			// interactable, so this click counts.
			Host.Run(1.6f);
			Host.Click(player);
			Host.Run(1.1f);
			Host.Click(location);
			Host.Run(1.1f);
			Host.Click(difficulty);
			Host.Run(0.6f);
		}

		/// <summary>Opens a cloth's preview from its side view and clicks the preview.</summary>
		static void Dress(string cloth, string part)
		{
			Host.Click(cloth);
			Host.Click(part + "Preview");
			Host.Run(1.1f);
		}

		/// <summary>
		/// The two leading spaces tie the match to the start of a described entry, so a name can't
		/// match as the tail of a longer one.
		/// </summary>
		static void Sees(string line) { Assert.Contains("  " + line, Host.Describe()); }

		[Fact]
		public void ChoosingPlayerLocationAndDifficultyStartsTheGame()
		{
			Play.Start("ClothStore");
			Host.Run(1.2f);
			Sees("Boy: button, not interactable");
			// Boy is not yet interactable, so this click is ignored: half a second later School is
			// still locked, and only the second click unlocks it.
			Host.Click("Boy");
			Host.Run(0.5f);
			Sees("School: button, not interactable");
			Sees("Boy: button, interactable");
			Host.Click("Boy");
			Host.Run(1.1f);
			Sees("School: button, interactable");
			Host.Click("School");
			Host.Run(1.1f);
			Host.Click("Easy");
			Host.Run(0.6f);

			Assert.NotNull(Host.Find("BoyPlayer"));
			Assert.NotNull(Host.Find("ShirtSchool"));
			Assert.NotNull(Host.Find("TrousersPlayground"));
			Assert.Null(Host.Find("GirlPlayer"));
			Assert.Null(Host.Find("DressSchool"));
			Assert.Null(Host.Find("Shirt"));
			Assert.Null(Host.Find("StopwatchFace"));
		}

		[Fact]
		public void DressingPreviewsColoursApprovesAndRefuses()
		{
			Play.Start("ClothStore");
			Choose("Girl", "Mosque", "Easy");

			// A school dress in the mosque: its preview opens red by default, the third swatch is
			// blue, no shoe swatches show, and trying it on is refused.
			Host.Click("DressSchool");
			Sees("DressPreview: sprite DressSchool tinted " + Color.red);
			Sees("DressColor3: sprite blue tinted " + Color.blue);
			Assert.Null(Host.Find("ShoesColor3"));
			Host.Click("DressColor2");
			Sees("DressPreview: sprite DressSchool tinted " + Color.green);
			Host.Click("DressPreview");
			Host.Run(1.1f);
			Assert.True(Play.Sounded("disapprove"));
			Assert.False(Play.Sounded("approve"));
			Assert.Null(Host.Find("Dress"));

			// With nothing worn the chador opens no preview; once the dress and shoes are on, it
			// does.
			Host.Click("Chador");
			Assert.Null(Host.Find("ScarfPreview"));

			Host.Click("DressMosque");
			Host.Click("DressColor2");
			Host.Click("DressPreview");
			Host.Run(1.1f);
			Assert.True(Play.Sounded("approve"));
			Assert.Null(Host.Find("DressPreview"));
			Sees("Dress: sprite DressMosque worn tinted " + Color.green);

			Host.Click("Dress");
			Host.Run(0.5f);
			Host.Click("DressColor3");
			Host.Run(0.5f);
			Sees("Dress: sprite DressMosque worn tinted " + Color.blue);

			Dress("ShoesMosque", "Shoes");
			Host.Click("Chador");
			Sees("ScarfPreview: sprite Chador tinted " + Color.red);
		}

		[Fact]
		public void DressingEveryPartWins()
		{
			Play.Start("ClothStore");
			Choose("Boy", "School", "Easy");
			Dress("ShirtSchool", "Shirt");
			Host.Click("TrousersSchool");
			Host.Click("TrousersPreview");
			Host.Run(0.7f);
			// The flash shows briefly once the last part is worn; 3 s later the scene shows the
			// location background and the win text, and the flash is gone.
			Sees("ScreenFlash: image ScreenFlash");
			Host.Run(3f);

			Sees("Background: sprite SchoolBackground");
			Assert.Null(Host.Find("ShirtSchool"));
			Sees("LevelEndText: \"" + ClothStoreManager.current.msgWin + "\"");
			Assert.True(Play.Sounded("win"));
			Assert.DoesNotContain("ScreenFlash", Host.Describe());
		}

		[Fact]
		public void HardModeInTimeSavesTheLocationsGem()
		{
			Play.Start("ClothStore");
			Choose("Boy", "Playground", "Hard");
			Sees("StopwatchDigits: \"00:20\"");
			// Right after the choice, clicking a cloth opens no preview yet; a second later it
			// does.
			Host.Click("ShirtPlayground");
			Assert.Null(Host.Find("ShirtPreview"));
			Host.Run(1f);
			Dress("ShirtPlayground", "Shirt");
			Dress("TrousersPlayground", "Trousers");
			// 8 s keeps the whole run well inside the 20 s stopwatch.
			Host.Run(8f);

			Assert.Equal("0001", StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value);
			Assert.Equal("0001", PlayerPrefs.GetString(StoreManager.KEY_CLOTH_STORE_GEMS_ACHIEVED));
			Sees("Gem: image Gem");
			Vector3[] gem = new Vector3[4], icon = new Vector3[4];
			((RectTransform)Host.Find("Gem").transform).GetWorldCorners(gem);
			((RectTransform)Host.Find("PlaygroundGem").transform).GetWorldCorners(icon);
			// The gem ends with its bottom-left corner on the playground icon's bottom-left
			// corner.
			Assert.Equal(icon[0], gem[0]);
			Sees("LevelEndText: \"" + ClothStoreManager.current.msgWin + "\"");
			Assert.True(Play.Sounded("win"));

			Host.Click("LevelEndRestart");
			Host.Step();
			Sees("PlaygroundGem: image GemEarned");
			Sees("SchoolGem: image GemSlot");
		}

		[Fact]
		public void TimesUpFailsTheGame()
		{
			Play.Start("ClothStore");
			Choose("Girl", "Bedroom", "Hard");
			// 20 − 11 = 9, so the countdown runs from about when Choose returns; by then the
			// stopwatch blinks and the hurry-up sound has played.
			Host.Run(11f);
			Sees("StopwatchDigits: \"00:09\"");
			Sees("Stopwatch: animation Blink");
			Assert.True(Play.Sounded("hurry-up"));
			Host.Run(10f);
			Assert.True(Play.Sounded("alarm"));
			Assert.True(Play.Sounded("times-up"));
			Host.Run(2.5f);

			Sees("StopwatchDigits: \"00:00\"");
			Sees("LevelEndText: \"" + ClothStoreManager.current.msgFail + "\"");
			Assert.True(Play.Sounded("fail"));
			Assert.Equal("", StoreManager.FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Value);
		}
	}
}
