/*
 * Exercises the Mosque scene. Choosing a prayer and a difficulty brings in its action bubbles,
 * with zekr bubbles on Hard, and one panel per rekaat. Popping bubbles in the expected order marks
 * their cells done, and out-of-order clicks are refused. Winning saves a per-prayer gem flag and
 * shows it in the next visit, while running out of time fails and saves nothing. Choose and Pop
 * hold the waits each step needs.
 */
using KidsApp.Core.Mosque;
using Sh.Tools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace KidsApp.Tests
{
	public class MosqueTests
	{
		/// <summary>From the scene's start: the prayer dialog, then the difficulty, then the bubbles fly in.</summary>
		static void Choose(string namaz, string difficulty)
		{
			Play.Start("Mosque");
			Host.Run(1.6f);
			Host.Click(namaz);
			Host.Run(1.2f);
			Host.Click(difficulty);
			Host.Run(1.6f);
		}

		/// <summary>Pops a bubble, listens to the first seconds of its explanation, then skips the rest with a key.</summary>
		static void Pop(string bubble)
		{
			Host.Click(bubble);
			Host.Run(2.6f);
			Host.PressButton("Jump");
		}

		/// <summary>
		/// Returns the sprite name, which gains a " done" suffix once the step is completed.
		/// </summary>
		static string Image(string name) { return Host.Find(name).GetComponent<Image>().sprite.name; }

		[Fact]
		public void ChoosingThreeRekaatsEasyBringsTheirActionsAndPanels()
		{
			Choose("ThreeRekaats", "Easy");
			foreach (var action in new[] { "Takbir", "Ghiam", "Rokooa", "Sojood", "Tashahod", "TashahodAndSalam" })
				Assert.NotNull(Host.Find(action));
			// Easy has no zekr bubbles or cells.
			Assert.Null(Host.Find("TakbirZekr"));
			var look = Host.Describe();
			// Only the first rekaat panel is fully visible (no alpha shown); later ones start at
			// alpha 0, and the fourth does not exist for three rekaats.
			Assert.DoesNotContain("Rekaat1: alpha", look);
			Assert.Contains("Rekaat3: alpha 0", look);
			Assert.Null(Host.Find("Rekaat4"));
			Assert.NotNull(Host.Find("Rekaat1 Takbir"));
			Assert.Null(Host.Find("Rekaat1 TakbirZekr"));
			// Right after the bubbles arrive the stopwatch already reads 01:59.
			Assert.Equal("01:59", Host.Find("StopwatchText").GetComponent<Text>().text);
		}

		[Fact]
		public void PrayingMarksTheExpectedStepsAndRefusesOthers()
		{
			Choose("TwoRekaats", "Hard");
			Assert.NotNull(Host.Find("Rekaat1 TakbirZekr"));

			// Ghiam is out of order: it sounds disapprove, the bubble stays and its cell keeps the
			// plain sprite.
			Host.Click("Ghiam");
			Assert.True(Play.Sounded("disapprove"));
			Assert.NotNull(Host.Find("Ghiam"));
			Assert.Equal("Rekaat1 Ghiam", Image("Rekaat1 Ghiam"));

			Host.Click("Takbir");
			Host.Run(2.6f);
			var explanation = BubbleCreator.current.audioSource;
			Assert.True(Play.Sounded("approve") && Play.Sounded("Takbir explanation") && explanation.isPlaying);
			// Jump cuts the explanation short, after which the bubble is gone and its cell is
			// marked done.
			Host.PressButton("Jump");
			Assert.False(explanation.isPlaying);
			Assert.Null(Host.Find("Takbir"));
			Assert.Equal("Rekaat1 Takbir done", Image("Rekaat1 Takbir"));

			foreach (var step in new[] { "TakbirZekr", "Ghiam", "GhiamZekr1", "Rokooa", "RokooaZekr", "Sojood" })
				Pop(step);
			Assert.NotNull(Host.Find("Ghiam"));
			// The second panel stays hidden until the last zekr of the first rekaat is popped,
			// then fades in within 0.6 seconds.
			Assert.Contains("Rekaat2: alpha 0", Host.Describe());
			Pop("SojoodZekr");
			Host.Run(0.6f);
			Assert.DoesNotContain("Rekaat2: alpha", Host.Describe());
		}

		[Fact]
		public void WinningTheHardPrayerSavesAndShowsItsGem()
		{
			Choose("ThreeRekaats", "Hard");
			var prayer = BubbleCreator.current.NAMAZ_SEQUENCES[1];
			// Walks NAMAZ_SEQUENCES[1] rekaat by rekaat, popping each action and then its zekr,
			// which is the order Hard expects.
			for (int r = 0; r < prayer.actions.Length; r++)
				for (int i = 0; i < prayer.actions[r].Length; i++)
				{
					Pop(prayer.actions[r][i].ToString());
					Pop(prayer.azkar[r][i].ToString());
				}
			Host.Run(2.2f);
			Assert.Contains("MosqueGem: animation Show", Host.Describe());
			Host.Run(4f);
			// Only the character for prayer index 1, the three-rekaat one, is set.
			Assert.Equal("010", StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value);
			Assert.Equal(Host.Find("MosqueManager").GetComponent<MosqueManager>().msgWin, Host.Find("LevelEndText").GetComponent<Text>().text);
			Assert.True(Play.Sounded("win"));

			Host.LoadScene("Mosque");
			Host.Step();
			// Reloading the scene shows the earned gem for that prayer and not for the others.
			Assert.Equal("gem earned", Image("ThreeRekaatsGem"));
			Assert.Equal("gem not earned", Image("TwoRekaatsGem"));
		}

		[Fact]
		public void TimesUpBeforeThePrayerIsDoneFails()
		{
			Choose("TwoRekaats", "Easy");
			Pop("Takbir");
			Host.Run(120f);
			Assert.True(Play.Sounded("times-up"));
			Assert.Equal(Host.Find("MosqueManager").GetComponent<MosqueManager>().msgFail, Host.Find("LevelEndText").GetComponent<Text>().text);
			Assert.True(Play.Sounded("fail"));
			// A failed prayer leaves the gem string empty.
			Assert.Equal("", StoreManager.FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Value);
		}
	}
}
