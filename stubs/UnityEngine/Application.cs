// Stand-in for the Unity engine's Application, PlayerPrefs (a JSON file in persistentDataPath),
// Resources (host-registered assets, TextAssets and ScriptableObjects from ResourcesFolder),
// TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// Mimics Unity's Application, PlayerPrefs and Resources with local files. persistentDataPath
	/// and dataPath are one fresh temp folder per process, whereas Unity keeps fixed, separate
	/// folders. OpenURL only records the URL. CaptureScreenshot writes the fixed blankPng bytes and
	/// ignores superSize.
	/// </summary>
	public static class Application
	{
		internal static string persistentDataPathValue;
		public static string persistentDataPath
		{
			get
			{
				if (persistentDataPathValue == null)
				{
					persistentDataPathValue = Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(persistentDataPathValue);
				}
				return persistentDataPathValue;
			}
		}
		public static string dataPath { get { return persistentDataPath; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;

		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 0); }
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Host.Screenshots.Add(filename);
			string full = Path.GetFullPath(filename);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllBytes(full, blankPng);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonNode> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonNode> Values { get { if (values == null) Load(); return values; } }

		internal static void Load()
		{
			values = new Dictionary<string, JsonNode>();
			if (!File.Exists(FilePath)) return;
			if (JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject o)
				foreach (var kv in o) values[kv.Key] = kv.Value?.DeepClone();
		}

		public static void Save()
		{
			var o = new JsonObject();
			foreach (var kv in Values) o[kv.Key] = kv.Value?.DeepClone();
			File.WriteAllText(FilePath, o.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}

		// Each value is kept with its kind, as {"int": 5}, {"float": 1.5} or {"string": "x"}.
		static void Set(string key, string kind, JsonNode value) { Values[key] = new JsonObject { [kind] = value }; Save(); }
		static bool TryGet(string key, string kind, out JsonNode value)
		{
			value = null;
			return Values.TryGetValue(key, out JsonNode n) && n is JsonObject o && o.TryGetPropertyValue(kind, out value);
		}

		/// <summary>
		/// Every Set writes the whole file at once, whereas Unity writes PlayerPrefs to disk on
		/// Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) { Set(key, "int", value); }
		public static void SetFloat(string key, float value) { Set(key, "float", value); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return TryGet(key, "int", out JsonNode v) ? v.GetValue<int>() : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return TryGet(key, "float", out JsonNode v) ? v.GetValue<float>() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return TryGet(key, "string", out JsonNode v) ? v.GetValue<string>() : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if (Host.resources.TryGetValue(path, out Object asset) && !Object.IsNull(asset) && type.IsInstanceOfType(asset)) return asset;
			Object loaded = null;
			// Other types load only when registered with the host, whereas Unity's Resources.Load
			// also loads textures, prefabs and other assets.
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
				loaded = LoadScriptable(path, type);
			else if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in textExtensions)
				{
					string file = Path.Combine(Host.ResourcesFolder, path + ext);
					if (File.Exists(file)) { loaded = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) }; break; }
				}
			if (loaded != null) Host.resources[path] = loaded;
			return loaded;
		}

		// A ScriptableObject asset is a JSON file of its fields.
		static Object LoadScriptable(string path, Type type)
		{
			string file = Path.Combine(Host.ResourcesFolder, path + ".json");
			if (!File.Exists(file)) return null;
			ScriptableObject so = ScriptableObject.CreateInstance(type);
			so.name = Path.GetFileName(path);
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				for (Type t = type; t != typeof(ScriptableObject); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Texture2D fields get a new 2x2 texture rather than a loaded image.
						if (f.FieldType == typeof(Texture2D)) { f.SetValue(so, new Texture2D(2, 2)); continue; }
						if (!doc.RootElement.TryGetProperty(f.Name, out JsonElement e)) continue;
						f.SetValue(so, ReadValue(e, f.FieldType));
					}
			}
			return so;
		}

		static object ReadValue(JsonElement e, Type t)
		{
			float F(string n) { return e.TryGetProperty(n, out JsonElement v) ? v.GetSingle() : 0f; }
			if (t == typeof(Vector2)) return new Vector2(F("x"), F("y"));
			if (t == typeof(Vector3)) return new Vector3(F("x"), F("y"), F("z"));
			return e.Deserialize(t);
		}
	}
}
