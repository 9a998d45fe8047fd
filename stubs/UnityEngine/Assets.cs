// Stand-in of the Unity engine's assets and platform: Texture2D (PNG size from its header),
// Sprite, Resources (JSON and PNG files under Resources/), PlayerPrefs (a file in
// persistentDataPath), Application, Screen, JsonUtility (fields only, through Newtonsoft.Json)
// and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		private byte[] png;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Reads the size from a PNG's header and keeps the bytes; false for anything else.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature))
				return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			png = data;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			// Gives back the loaded bytes unchanged, or an empty array when nothing was loaded;
			// Unity encodes the texture's current pixels, so even a fresh texture yields a PNG
			// there.
			return png ?? new byte[0];
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot argument is ignored here; Unity keeps it on the sprite.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null)
				throw new ArgumentNullException("texture");
			return new Sprite { texture = texture, rect = rect, name = texture.width + "x" + texture.height };
		}
	}

	public static class Resources
	{
		/// <summary>
		/// A ScriptableObject from Resources/PATH.json, a Texture2D from Resources/PATH.png; null
		/// when absent.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(Application.dataPath, "Resources", path);
			if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file + ".json"))
			{
				T asset = (T)Activator.CreateInstance(typeof(T), true);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), asset);
				asset.name = Path.GetFileName(path);
				return asset;
			}
			if (typeof(T) == typeof(Texture2D) && File.Exists(file + ".png"))
			{
				Texture2D texture = new Texture2D(1, 1);
				if (texture.LoadImage(File.ReadAllBytes(file + ".png")))
					return (T)(Object)texture;
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string file
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, object> prefs
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(file)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
						: new Dictionary<string, object>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			return prefs.TryGetValue(key, out object value) ? Convert.ToInt32(value) : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			return prefs.TryGetValue(key, out object value) ? Convert.ToString(value) : defaultValue;
		}

		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }

		private static void set(string key, object value)
		{
			// Every set writes the whole file at once, whereas Unity writes PlayerPrefs to disk on
			// Save or on quitting.
			prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonConvert.SerializeObject(prefs, Formatting.Indented));
		}

		internal static void clear()
		{
			values = null;
		}
	}

	public static class Application
	{
		private static string persistentPath;

		/// <summary>
		/// Raised by Quit; the host ends the program.
		/// </summary>
		public static event Action quitting;

		/// <summary>
		/// The folder that holds Resources/ and StreamingAssets/: the working folder unless the
		/// host sets it.
		/// </summary>
		public static string dataPath { get; set; } = Directory.GetCurrentDirectory();

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		public static string persistentDataPath
		{
			get { return persistentPath ?? Path.Combine(dataPath, "player-data"); }
			set
			{
				persistentPath = value;
				PlayerPrefs.clear();
			}
		}

		public static void Quit()
		{
			Debug.Log("[application] quit");
			if (quitting != null)
				quitting();
		}

		public static void OpenURL(string url)
		{
			// Only logs the address; Unity hands it to the platform to open.
			Debug.Log("[application] open URL " + url);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, settable sizes; Unity's Screen.width and height are read-only and report the real
		/// window or display.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Like Unity's serializer: public and [SerializeField] fields only, never properties,
		/// delegates or references to engine objects.
		/// </summary>
		private class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => Object.isSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)));
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldsResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace
		};

		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}
	}
}
