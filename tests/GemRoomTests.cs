/*
 * Drives the GemRoom scene through the test host to check that each saved full gem set unlocks one
 * more movie, and how an opened movie plays, pauses, stops and closes. Enter resets the game
 * through Play.Start, stores a set count and loads the scene, then runs one frame so its setup has
 * run before anything is found or clicked.
 */
using KidsApp.Example;
using Sh.Tools;
using UnityEngine;
using Xunit;

namespace KidsApp.Tests
{
	public class GemRoomTests
	{
		static void Enter(int sets)
		{
			// The count is saved before the scene loads, so the scene's first frame already sees
			// it.
			Play.Start();
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Value = sets;
			StoreManager.FIELD_SVG_ACHIEVED_ALL_GEMS.Save();
			Host.LoadScene("GemRoom");
			Host.Step();
		}

		static bool Music { get { return Host.Find("Music").GetComponent<AudioSource>().isPlaying; } }

		static bool Sound { get { return Host.Find("MoviePlayer").GetComponent<AudioSource>().isPlaying; } }

		[Fact]
		public void EachSavedGemSetUnlocksOneMovie()
		{
			// Movie i keeps its padlock exactly when i > sets. For example, with sets = 2, Movie3
			// and Movie4 are padlocked and Movie1 and Movie2 are open.
			for (int sets = 0; sets <= 4; sets++)
			{
				Enter(sets);
				for (int i = 1; i <= 4; i++)
					Assert.Equal(i > sets, Host.Find("Movie" + i + "Padlock") != null);
			}

			// With one set, clicking the still-locked Movie2 only shows the message: no display
			// opens and the padlock stays.
			Enter(1);
			Host.Click("Movie2");
			Assert.Contains("MessageText: \"Collect another full set of gems to open this movie.\"", Host.Describe());
			Assert.Null(Host.Find("MovieDisplay"));
			Assert.NotNull(Host.Find("Movie2Padlock"));
		}

		[Fact]
		public void AnUnlockedMoviePlaysPausesAndCloses()
		{
			Enter(1);
			Host.Click("Movie1");
			Assert.Contains("MovieDisplay: video movie1", Host.Describe());
			Assert.True(Play.Sounded("movie1 sound"));
			Assert.False(Music);
			Assert.Null(Host.Find("MenuButton"));

			Host.PressButton("Jump");
			Assert.False(Sound);
			// The pause is held for longer than the whole clip, and the display must still be
			// there afterwards; a second Jump resumes the sound.
			Host.Run(GemRoomScene.Length(0) + 1);
			Assert.NotNull(Host.Find("MovieDisplay"));
			Host.PressButton("Jump");
			Assert.True(Sound);

			// Cancel stops the movie instead of opening the in-game menu.
			Host.PressButton("Cancel");
			Assert.Null(Host.Find("MoviePlayer"));
			Assert.Null(Host.Find("InGameMenu"));
			Assert.True(Music);
			Assert.NotNull(Host.Find("MenuButton"));

			// At its end the player closes by itself.
			Host.Click("Movie1");
			Assert.NotNull(Host.Find("MovieDisplay"));
			// Half a second past the clip's length is enough for the player to close, for the
			// music to resume and for the menu button to return.
			Host.Run(GemRoomScene.Length(0) + 0.5f);
			Assert.Null(Host.Find("MoviePlayer"));
			Assert.True(Music);
			Assert.NotNull(Host.Find("MenuButton"));
		}
	}
}
