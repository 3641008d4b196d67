using GAF.Core;
using KidsApp.Core.Home;
using KidsApp.Core.Maze;
using KidsApp.UI;
using UnityEngine;

namespace KidsApp.Example
{
	/// <summary>
	/// The maze: two paths, each with its push button; the knob runs along the pushed path, then the
	/// camera zooms to the display, where Path1 plays a bad clip then a good one, and Path2 only a good one.
	/// </summary>
	public static class MazeScene
	{
		public static void Build()
		{
			MazeManager manager = null;
			var rig = Rig.Build(() => manager.RestartGame());
			manager = Make.Add<MazeManager>("MazeManager");
			var judge = manager.gameObject.AddComponent<Animator>();
			Make.ApproveStates(judge);

			manager.knob = Make.Sprite("Knob").transform;
			var roll = Make.Audio(manager.knob.gameObject, Make.Clip("knob-roll", 1));
			roll.loop = true;
			manager.display = Make.Sprite("Display", null, 0, 3).transform;
			manager.sfxWin = Make.Clip("win", 2);
			manager.sfxFail = Make.Clip("fail", 2);

			var gem = Make.Image("Gem", rig.ui.transform).gameObject.AddComponent<GemAnimation>();
			Make.ShowState(gem.GetComponent<Animator>(), 1f);
			manager.gemAnimation = gem;

			var path1 = Path("Path1", -6, 2, false, new Vector2(-6, -3), new Vector2(-6, 1), new Vector2(-3, 1));
			path1.avBad = Clip("Path1Bad", path1.transform);
			path1.avGood = Clip("Path1Good", path1.transform);
			var path2 = Path("Path2", 6, 3, true, new Vector2(3, 1), new Vector2(3, -2), new Vector2(6, -3));
			path2.avGood = Clip("Path2Good", path2.transform);
			manager.paths = new[] { path1, path2 };
		}

		/// <summary>A path at the origin (its points are where the knob goes), with its push button below.</summary>
		static MazePath Path(string name, float buttonX, float speed, bool reverse, params Vector2[] points)
		{
			var path = Make.Add<MazePath>(name);
			path.GetComponent<EdgeCollider2D>().points = points;
			path.knobSpeed = speed;
			path.reversePath = reverse;
			path.button = Make.Clickable(name + "Button", path.transform, buttonX, -4);
			var push = path.button.gameObject.AddComponent<PushButton>();
			push.normal = Host.Sprite(name + "Button");
			push.pressed = Host.Sprite(name + "Button pressed");
			path.buttonBlinkAnimator = Make.BlinkStates(path.button.gameObject.AddComponent<Animator>());
			return path;
		}

		/// <summary>A clip on the display: a GAF movie of 2 seconds and its sound, which lasts half a second longer.</summary>
		static GafAudioVideo Clip(string name, Transform parent)
		{
			var av = Make.Add<GafAudioVideo>(name, parent, 0, 3);
			av.autoPlay = true;
			av.videoClip = Make.Add<GAFBakedMovieClip>(name + "Movie", av.transform);
			av.videoClip.framesCount = 60;
			av.audioClip = Make.Clip(name.ToLower() + "-sound", 2.5f);
			av.audioSource = Make.Audio(av.gameObject);
			return av;
		}
	}
}
