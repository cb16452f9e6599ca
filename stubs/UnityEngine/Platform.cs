// Stand-in for the game engine's platform side: keys, the on-screen keyboard, stored settings,
// the application, the log and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		/// <summary>The host lets go of a key; GetKeyUp is true for it in the next frame.</summary>
		public static void Release(KeyCode key) { released.Add(key); }

		internal static void NextFrame()
		{
			up.Clear();
			up.UnionWith(released);
			released.Clear();
		}

		internal static void Clear()
		{
			up.Clear();
			released.Clear();
		}
	}

	public enum TouchScreenKeyboardType { Default }

	/// <summary>The host types into text and sets done.</summary>
	public class TouchScreenKeyboard
	{
		public string text;
		public bool done;
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) => new TouchScreenKeyboard { text = text };
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Prefs => prefs ??= System.IO.File.Exists(File)
			? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		internal static void Reload() { prefs = null; }

		static string Get(string key) => Prefs.TryGetValue(key, out string v) ? v : null;
		public static int GetInt(string key, int defaultValue = 0) => Get(key) is string v ? int.Parse(v) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Get(key) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
		public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
		public static void SetFloat(string key, float value) { Prefs[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Prefs[key] = value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			System.IO.File.WriteAllLines(File, Prefs.Select(p => p.Key + "\t" + p.Value));
		}
	}

	public static class Application
	{
		static string dataPath = Path.GetFullPath("data");

		/// <summary>Set by the host; stored settings are read anew from the new folder.</summary>
		public static string persistentDataPath
		{
			get => dataPath;
			set
			{
				dataPath = value;
				PlayerPrefs.Reload();
			}
		}

		/// <summary>
		/// Always false in this stub, unlike Unity, which gives true inside the editor.
		/// </summary>
		public static bool isEditor => false;
		/// <summary>
		/// Only prints the link, where Unity opens it with the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		/// <summary>
		/// Only sets the host's flag, where Unity closes the player.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 720 in this stub, where Unity gives the real screen or window height.
		/// </summary>
		public static int height => 720;
	}
}
