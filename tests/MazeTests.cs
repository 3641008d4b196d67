/*
 * Checks the Maze scene. Pressing a path button rolls the knob along that path. The camera then
 * zooms in, the music is lowered, and the path's bad clip and then its good clip play while the
 * animator judges each one. Camera and music are restored at the end, and clicks stay locked until
 * then. RunLocked steps frames until a condition holds, asserts the click lock on every frame, and
 * fails after 600 frames. Further tests cover a reversed path, the gem for playing every path, and
 * a pause holding the knob and the clip sounds.
 */
using System;
using KidsApp.Core;
using KidsApp.Core.Maze;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class MazeTests
	{
		static Vector3 Knob { get { return MazeManager.current.knob.position; } }
		static Camera Cam { get { return Camera.main; } }

		static bool Judged(string state)
		{
			return MazeManager.current.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
		}

		/// <summary>Runs frames until the condition holds, checking that clicks stay locked meanwhile.</summary>
		static void RunLocked(Func<bool> until)
		{
			for (int i = 0; !until(); i++)
			{
				Assert.True(i < 600, "timed out");
				Assert.True(Selectable.isClickLocked);
				Host.Step();
			}
		}

		static string Line(string name)
		{
			// Returns the first described line whose trimmed text begins with the name and a
			// colon, or null if there is none.
			return Array.Find(Host.Describe().Split('\n'), l => l.Trim().StartsWith(name + ":"));
		}

		[Fact]
		public void PushedPathRunsTheKnobThenTheBadAndTheGoodClip()
		{
			Play.Start("MainStreet");
			Host.Run(1.5f);
			Host.Click("Maze");
			Host.Run(4);
			Assert.StartsWith("scene: Maze", Host.Describe());
			var button = Cam.WorldToScreenPoint(Host.Find("Path1Button").transform.position);
			// The button shows as pressed while the mouse is down, and the roll sound is checked
			// only after release.
			Host.MouseDown(button);
			Assert.Contains("Path1Button: sprite Path1Button pressed", Host.Describe());
			Host.MouseUp();
			Assert.DoesNotContain("Path1Button pressed", Host.Describe());
			Assert.True(Play.Sounded("knob-roll"));

			// Along (-6,-3) → (-6,1) → (-3,1) at 2 units a second.
			Host.Run(1);
			// At 2 units a second, one second takes the knob from y = -3 up to about -1.
			Assert.InRange(Knob.y, -1.2f, -0.8f);
			Host.Run(2);
			// After three seconds the first 4 units take it up to y = 1 in two seconds, and the
			// next second moves it 2 units right from -6 to about -4.
			Assert.InRange(Knob.x, -4.2f, -3.8f);
			Assert.Equal(1f, Knob.y, 3);
			Assert.True(MazeManager.current.knob.GetComponent<AudioSource>().isPlaying);

			var music = GameManager.Current.audioMusic;
			RunLocked(() => Play.Sounded("path1bad-sound"));
			// When the bad sound starts, the camera has zoomed to size 2 at (0, 3), the knob is
			// gone and the music is down to 0.1.
			Assert.Equal(2f, Cam.orthographicSize);
			Assert.Equal(new Vector3(0, 3, -10), Cam.transform.position);
			Assert.Null(Host.Find("Knob"));
			Assert.Equal(0.1f, music.volume, 3);
			Host.Step();
			// The clip appears one frame after its sound.
			Assert.Contains("Path1BadMovie: movie clip", Host.Describe());
			Assert.True(Judged("Disapprove"));

			RunLocked(() => Play.Sounded("path1good-sound"));
			Host.Step();
			Assert.Contains("Path1GoodMovie: movie clip", Host.Describe());
			Assert.DoesNotContain("Path1BadMovie", Host.Describe());
			Assert.True(Judged("Approve"));

			RunLocked(() => Host.Find("Path1GoodMovie") == null);
			// The music returns to full once the good clip has gone. The zoom back to size 5 comes
			// after that, and clicks unlock one frame later.
			Assert.Equal(1f, music.volume, 3);
			RunLocked(() => Cam.orthographicSize == 5);
			Host.Step();
			Assert.False(Selectable.isClickLocked);
			Assert.Equal(new Vector3(0, 0, -10), Cam.transform.position);
		}

		[Fact]
		public void PathWithOnlyAGoodClipPlaysJustThatOne()
		{
			Play.Start("Maze");
			// Moving Path2 shifts its points, and the knob starts from the shifted last point at
			// about (5.9, -2).
			Host.Find("Path2").transform.position = new Vector3(0, 1, 0);
			Host.Click("Path2Button");
			// Its path is reversed: the knob starts from the last point, where the moved path has it.
			Assert.InRange(Knob.x, 5.8f, 6f);
			Assert.InRange(Knob.y, -2.1f, -1.9f);
			RunLocked(() => Play.Sounded("path2good-sound"));
			Host.Step();
			Assert.Contains("Path2GoodMovie: movie clip", Host.Describe());
			Assert.True(Judged("Approve"));
			RunLocked(() => !Selectable.isClickLocked);
			// No log line mentions a bad clip, since this path has only a good one.
			Assert.DoesNotContain(Host.Lines, l => l.Contains("bad"));
			Assert.Equal(5f, Cam.orthographicSize);
		}

		[Fact]
		public void PlayingEveryPathWinsTheGem()
		{
			Play.Start("Maze");
			Host.Click("Path1Button");
			RunLocked(() => !Selectable.isClickLocked);
			// One path alone saves no gem; only after the second path's clip ends is the gem
			// stored.
			Assert.Equal(0, PlayerPrefs.GetInt("MazeGemsAchieved"));
			Host.Click("Path2Button");
			RunLocked(() => Play.Sounded("path2good-sound"));
			RunLocked(() => Host.Find("Path2Good") == null);
			Assert.Equal(1, PlayerPrefs.GetInt("MazeGemsAchieved"));
			var gem = Host.Find("Gem").GetComponent<Animator>();
			Assert.False(gem.GetCurrentAnimatorStateInfo(0).IsName("Show"));
			// The gem animation starts about two seconds later, and the level-end text with the
			// win sound follows four seconds after that.
			Host.Run(2.1f);
			Assert.True(gem.GetCurrentAnimatorStateInfo(0).IsName("Show"));
			Assert.Null(Host.Find("LevelEndText"));
			Host.Run(4);
			Assert.Contains("LevelEndText: \"" + MazeManager.current.msgWin + "\"", Host.Describe());
			Assert.True(Play.Sounded("win"));
		}

		[Fact]
		public void PauseHoldsTheKnobAndTheClipSounds()
		{
			Play.Start("Maze");
			Host.Click("Path1Button");
			Host.Run(1);
			var roll = MazeManager.current.knob.GetComponent<AudioSource>();
			Host.Click("MenuButton");
			// While the menu is open the knob keeps its position and the roll sound stops;
			// Continue restarts it.
			var at = Knob;
			Host.Run(1);
			Assert.False(roll.isPlaying);
			Assert.Equal(at, Knob);
			Host.Click("Continue");
			Assert.True(roll.isPlaying);

			RunLocked(() => Play.Sounded("path1bad-sound"));
			Host.Run(0.5f);
			var bad = Host.Find("Path1Bad").GetComponent<AudioSource>();
			Host.Click("MenuButton");
			var movie = Line("Path1BadMovie");
			Assert.NotNull(movie);
			Host.Run(1);
			Assert.False(bad.isPlaying);
			// The clip's described line, including its frame, is unchanged after a paused second.
			Assert.Equal(movie, Line("Path1BadMovie"));
			Host.Click("Continue");
			Assert.True(bad.isPlaying);

			// The movie has ended and its sound goes on: a pause holds the sound, and the good clip waits.
			Host.Run(1.7f);
			Host.Click("MenuButton");
			Host.Run(1);
			Assert.False(Play.Sounded("path1good-sound"));
			Host.Click("Continue");
			Assert.True(bad.isPlaying);
		}
	}
}
