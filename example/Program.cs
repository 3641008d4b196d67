using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace KidsApp.Example
{
	/// <summary>
	/// The host's part of the game: registers the scenes, loads the first one and plays it from
	/// typed commands, one a line, printing logs, sounds and scene loads as they happen.
	/// </summary>
	public static class Program
	{
		const string Help = "commands: click NAME | press NAME | release | key NAME | wait SECONDS | slide NAME VALUE | look | quit";

		public static void Main()
		{
			PlayerPrefs.FilePath = "playerprefs.txt";
			PlayerPrefs.Load();
			Host.Output = Console.WriteLine;
			Scenes.Register();
			SceneManager.LoadScene(0);
			Host.Step();
			Console.WriteLine(Help);

			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0) continue;
				var space = line.IndexOf(' ');
				var command = space < 0 ? line : line.Substring(0, space);
				var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
				if (command == "quit") break;
				var loads = Host.Lines.Count(l => l.StartsWith("scene: "));
				var said = Run(command, arg);
				// A scene loaded at the end of the last frame has not started yet: run its first frame, as Unity does before it shows.
				if (Host.Lines.Count(l => l.StartsWith("scene: ")) != loads) Host.Step();
				Console.WriteLine(said);
			}
		}

		/// <summary>Runs one command and says what became of it.</summary>
		public static string Run(string command, string arg)
		{
			float seconds;
			switch (command)
			{
				case "look":
					return Host.Describe();
				case "wait":
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
						return "wait takes a number of seconds";
					Host.Run(seconds);
					return "> waited " + arg + " s";
				case "click":
					var target = Find(arg);
					if (target == null) return "nothing called '" + arg + "' is on the screen";
					Host.Click(target);
					return "> clicked " + arg;
				case "press":
					var held = Find(arg);
					if (held == null) return "nothing called '" + arg + "' is on the screen";
					Host.MouseDown(Host.ScreenPoint(held));
					return "> holding the mouse down on " + arg;
				case "release":
					Host.MouseUp();
					return "> released the mouse";
				case "key":
					KeyCode key;
					if (arg == "Cancel" || arg == "Jump" || arg == "Submit") Host.PressButton(arg);
					else if (Enum.TryParse(arg, out key)) Host.PressKey(key);
					else return "no key called '" + arg + "' (Cancel, Jump, Submit, F1, F2 …)";
					return "> pressed " + arg;
				case "slide":
					var parts = arg.Split(' ');
					float value;
					var slider = parts.Length > 1 ? Find(string.Join(" ", parts.Take(parts.Length - 1))) : null;
					if (slider == null || slider.GetComponent<Slider>() == null
						|| !float.TryParse(parts.Last(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
						return "slide takes the name of a slider on the screen and a value";
					slider.GetComponent<Slider>().value = value;
					Host.Step();
					return "> slid " + arg;
				default:
					return "unknown command '" + command + "'; " + Help;
			}
		}

		/// <summary>The active object of that name, or the button that shows that text.</summary>
		static GameObject Find(string name)
		{
			var go = Host.Find(name);
			if (go != null) return go;
			var text = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == name && t.GetComponentInParent<Button>() != null);
			return text != null ? text.GetComponentInParent<Button>().gameObject : null;
		}
	}
}
