using KidsApp.Core.GemRoom;
using UnityEngine;
using UnityEngine.UI;

namespace KidsApp.Example
{
	/// <summary>
	/// The gem room: four movie buttons, one unlocked per completed gem set, and the movie player.
	/// The movies are resources of a few seconds ("movie1" … "movie4"), each with its sound clip.
	/// </summary>
	public static class GemRoomScene
	{
		public const int Movies = 4;

		public static float Length(int i) { return 3 + i; }

		public static void Build()
		{
			var rig = Rig.Build();
			// The room has no call of its own that shows the menu button, so it stays on from the start.
			rig.gameManager.autoHideBtnInGameMenu = false;
			rig.ui.messageBox.text.text = "Collect another full set of gems to open this movie.";

			var manager = Make.Add<GemRoomManager>("GemRoomManager");
			var player = manager.moviePlayer = Make.Ui("MoviePlayer", rig.ui.transform).AddComponent<MoviePlayer>();
			player.audioSource = player.gameObject.AddComponent<AudioSource>();
			player.display = Make.Ui("MovieDisplay", player.transform).AddComponent<RawImage>();
			player.display.gameObject.AddComponent<AspectRatioFitter>();
			player.autoHide = true;

			manager.buttons = new MovieData[Movies];
			for (int i = 0; i < Movies; i++)
			{
				var name = "movie" + (i + 1);
				Host.RegisterAsset(name, new MovieTexture(Length(i), Make.Clip(name + " sound", Length(i))));
				var button = Make.Button("Movie" + (i + 1), rig.ui.transform);
				var movie = manager.buttons[i] = button.gameObject.AddComponent<MovieData>();
				movie.videoResName = name;
				movie.thumbnail = button.GetComponent<Image>();
				movie.thumbnail.color = Color.gray;
				movie.padlock = Make.Image("Movie" + (i + 1) + "Padlock", button.transform);
			}
		}
	}
}
