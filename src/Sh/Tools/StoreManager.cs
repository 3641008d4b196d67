/*
 * Keeps audio settings, score and per-area gem progress in PlayerPrefs. The static constructor,
 * which C# runs before the first use of any static member, builds one typed Field per key, loads
 * each field and then checks the stored version. Fields record whether their value changed, so
 * SaveIfChanged writes only when needed. The static Save/Load helpers read and write PlayerPrefs
 * directly and skip that tracking.
 */
using System;
using UnityEngine;

namespace Sh.Tools
{
	public class StoreManager : MonoBehaviour
	{
		public const string KEY_AUDIO_MUSIC = @"AudioMusic";
		public const string KEY_AUDIO_SFX = @"AudioSFX";
		public const string KEY_VERSION = @"Version";
		public const string KEY_SAVEGAME_SCORE = @"SavegameScore";

		public const string KEY_CLOTH_STORE_GEMS_ACHIEVED = @"ClothStoreGemsAchieved";
		public const string KEY_GROCERY_GEMS_ACHIEVED = @"GroceryGemsAchieved";
		public const string KEY_MAZE_GEMS_ACHIEVED = @"MazeGemsAchieved";
		public const string KEY_MOSQUE_GEMS_ACHIEVED = @"MosqueGemsAchieved";
		public const string KEY_HOME_GEMS_ACHIEVED = @"HomeGemsAchieved";
		public const string KEY_ACHIEVED_ALL_GEMS = @"AchievedAllGems";

		public const string VERSION = @"0.1";

		public static readonly StringField FIELD_VERSION;
		public static readonly FloatField FIELD_AUDIO_MUSIC;
		public static readonly FloatField FIELD_AUDIO_SFX;
		public static readonly IntField FIELD_SVG_SCORE;
		public static readonly StringField FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED;
		public static readonly IntField FIELD_SVG_GROCERY_GEMS_ACHIEVED;
		public static readonly IntField FIELD_SVG_MAZE_GEMS_ACHIEVED;
		public static readonly StringField FIELD_SVG_MOSQUE_GEMS_ACHIEVED;
		public static readonly IntField FIELD_SVG_HOME_GEMS_ACHIEVED;
		public static readonly IntField FIELD_SVG_ACHIEVED_ALL_GEMS;

		static StoreManager()
		{
			FIELD_VERSION = new StringField(KEY_VERSION, null);
			FIELD_AUDIO_MUSIC = new FloatField(KEY_AUDIO_MUSIC, 1.0f);
			FIELD_AUDIO_SFX = new FloatField(KEY_AUDIO_SFX, 1.0f);
			FIELD_SVG_SCORE = new IntField(KEY_SAVEGAME_SCORE, 0);
			FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED = new StringField(KEY_CLOTH_STORE_GEMS_ACHIEVED, string.Empty);
			FIELD_SVG_GROCERY_GEMS_ACHIEVED = new IntField(KEY_GROCERY_GEMS_ACHIEVED, 0);
			FIELD_SVG_MAZE_GEMS_ACHIEVED = new IntField(KEY_MAZE_GEMS_ACHIEVED, 0);
			FIELD_SVG_MOSQUE_GEMS_ACHIEVED = new StringField(KEY_MOSQUE_GEMS_ACHIEVED, string.Empty);
			FIELD_SVG_HOME_GEMS_ACHIEVED = new IntField(KEY_HOME_GEMS_ACHIEVED, 0);
			FIELD_SVG_ACHIEVED_ALL_GEMS = new IntField(KEY_ACHIEVED_ALL_GEMS, 0);

			// Load reads the stored value, or the field's default if none is stored, and clears
			// Changed, so freshly loaded fields do not count as modified.
			FIELD_VERSION.Load();
			FIELD_AUDIO_MUSIC.Load();
			FIELD_AUDIO_SFX.Load();
			FIELD_SVG_SCORE.Load();
			FIELD_SVG_CLOTH_STORE_GEMS_ACHIEVED.Load();
			FIELD_SVG_GROCERY_GEMS_ACHIEVED.Load();
			FIELD_SVG_MAZE_GEMS_ACHIEVED.Load();
			FIELD_SVG_MOSQUE_GEMS_ACHIEVED.Load();
			FIELD_SVG_HOME_GEMS_ACHIEVED.Load();
			FIELD_SVG_ACHIEVED_ALL_GEMS.Load();

			// Must run after the loads above, because it compares the loaded version with VERSION.
			SetDefaultValuesIfNeeded();
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		public static void SaveInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static void SaveFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static void SaveString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		/// <summary>
		/// For a missing key these helpers get 0, 0f or an empty string from PlayerPrefs, not the
		/// Field defaults.
		/// </summary>
		public static int LoadInt(string key)
		{
			return PlayerPrefs.GetInt(key);
		}

		public static float LoadFloat(string key)
		{
			return PlayerPrefs.GetFloat(key);
		}

		public static string LoadString(string key)
		{
			return PlayerPrefs.GetString(key);
		}

		/// <summary>
		/// Writes and saves only the version key; every other field keeps the value Load gave it.
		/// </summary>
		public static void Reset()
		{
			FIELD_VERSION.Value = VERSION;
			FIELD_VERSION.Save();
		}

		private static void SetDefaultValuesIfNeeded()
		{
			// On a first run the stored version is null, which reads as not this version.
			if (!VERSION.Equals(FIELD_VERSION.Value))
			{
				Reset();
			}
		}

		#region Nested classes

		/// <summary>
		/// Base class for a typed PlayerPrefs entry: Value holds the in-memory copy, Save and Load
		/// move it to and from storage under Key, and Changed records whether Value differs from
		/// what was last saved or loaded.
		/// </summary>
		public abstract class Field<T>
		{
			private T value;

			public Field(string key, T defValue)
			{
				Key = key;
				DefValue = defValue;
			}

			public event Action onSaveIfChanged;

			/// <summary>PlayerPrefs storage key.</summary>
			public string Key { get; private set; }

			/// <summary>Get/set filed value.</summary>
			public T Value
			{
				get { return value; }
				set
				{
					// For string fields, a null current value always accepts the new one.
					// Otherwise Changed is set only on a real difference, so setting 1.0f on a
					// float field that already holds 1.0f leaves Changed false. For int and float
					// the null test is always false.
					if (this.value == null || !this.value.Equals(value))
					{
						this.value = value;
						Changed = true;
					}
				}
			}

			/// <summary>Default filed value.</summary>
			public T DefValue { get; private set; }

			/// <summary>Returns true if value was changed.</summary>
			public bool Changed { get; protected set; }

			/// <summary>Saves value to PlayerPrefs.</summary>
			public abstract void Save();

			/// <summary>
			///   Loads value store in PlayerPrefs. And returns value.
			///   If value not founf in PlayerPrefs, returns default value.
			/// </summary>
			public abstract T Load();

			/// <summary>
			///   Saves to PlayerPrefs only if value was changed.
			///   Returns true if Save() were called. Returns false otherwise.
			/// </summary>
			public bool SaveIfChanged()
			{
				// The event fires only after a change-driven save here, never on a direct Save
				// call.
				if (Changed)
				{
					Save();
					if (onSaveIfChanged != null)
					{
						onSaveIfChanged();
					}
					return true;
				}
				return false;
			}
		}

		public class IntField : Field<int>
		{
			public IntField(string key, int defValue)
				: base(key, defValue)
			{
			}

			public override void Save()
			{
				// Save clears Changed after writing, so the next SaveIfChanged returns false until
				// Value changes again.
				PlayerPrefs.SetInt(Key, Value);
				Changed = false;
			}

			public override int Load()
			{
				Value = PlayerPrefs.GetInt(Key, DefValue);
				Changed = false;
				return Value;
			}
		}

		public class FloatField : Field<float>
		{
			public FloatField(string key, float defValue)
				: base(key, defValue)
			{
			}

			public override void Save()
			{
				PlayerPrefs.SetFloat(Key, Value);
				Changed = false;
			}

			public override float Load()
			{
				// DefValue applies only when the key is absent; on a first run FIELD_AUDIO_MUSIC
				// therefore loads 1.0.
				Value = PlayerPrefs.GetFloat(Key, DefValue);
				Changed = false;
				return Value;
			}
		}

		public class StringField : Field<string>
		{
			public StringField(string key, string defValue)
				: base(key, defValue)
			{
			}

			public override void Save()
			{
				PlayerPrefs.SetString(Key, Value);
				Changed = false;
			}

			public override string Load()
			{
				Value = PlayerPrefs.GetString(Key, DefValue);
				Changed = false;
				return Value;
			}
		}

		#endregion
	}
}
