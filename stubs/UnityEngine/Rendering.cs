// A plain stand-in for the Unity engine, written from the game's calls: sprites, textures, movie
// textures that play for their length, materials, renderers and the camera; nothing is drawn, the
// host's look command reads what each renderer shows.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	/// <summary>A movie of a duration, playing in unscaled time; Play after Pause goes on where it was.</summary>
	public class MovieTexture : Texture
	{
		static readonly List<MovieTexture> playingMovies = new List<MovieTexture>();

		public AudioClip audioClip { get; private set; }
		public float duration { get; private set; }
		public bool loop;
		public float time { get; private set; }
		bool playing;

		public MovieTexture(float duration, AudioClip audioClip, int width = 1280, int height = 720)
		{
			this.duration = duration;
			this.audioClip = audioClip;
			this.width = width;
			this.height = height;
		}

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = true;
			if (!playingMovies.Contains(this)) playingMovies.Add(this);
		}

		public void Pause() { playing = false; }

		public void Stop()
		{
			playing = false;
			time = 0;
		}

		internal static void Advance(float dt)
		{
			foreach (var m in playingMovies.ToArray())
			{
				if (!m.playing) continue;
				m.time += dt;
				if (m.time < m.duration) continue;
				if (m.loop) m.time %= m.duration;
				else m.Stop();
			}
			playingMovies.RemoveAll(m => !m.playing);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material { name = "Default" };
		/// <summary>
		/// Returns the shared material itself here, so a change through it reaches every renderer
		/// using it; Unity's material getter instead gives each renderer its own copy on first
		/// access.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;

		internal override string Look()
		{
			if (!enabled || sprite == null || color.a <= 0) return null;
			return "sprite " + sprite.name + (color != Color.white ? " tinted " + color : "") + (flipX ? " flipped" : "");
		}
	}

	/// <summary>An orthographic camera on a 1280x720 screen, looking along +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public TransparencySortMode transparencySortMode;

		/// <summary>Where the camera looks and how much it shows, so a zoom can be seen.</summary>
		internal override string Look()
		{
			var p = transform.position;
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "view at ({0:0.##}, {1:0.##}), size {2:0.##}", p.x, p.y, orthographicSize);
		}

		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		public static Camera[] allCameras
		{
			get { return Engine.ActiveComponents().OfType<Camera>().Where(c => c.enabled).ToArray(); }
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Ignores the camera's rotation and always projects orthographically; Unity projects
		/// through the camera's actual rotation and projection.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(
				((p.x - c.x) / (orthographicSize * aspect) * 0.5f + 0.5f) * Screen.width,
				((p.y - c.y) / orthographicSize * 0.5f + 0.5f) * Screen.height,
				p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			var c = transform.position;
			return new Vector3(
				c.x + (s.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
				c.y + (s.y / Screen.height - 0.5f) * 2f * orthographicSize,
				c.z + s.z);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			// The ray always points along +z from the near plane, whereas Unity aims it along the
			// camera's own facing.
			return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), Vector3.forward);
		}
	}
}
