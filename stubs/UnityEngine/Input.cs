// Stand-in for the Unity engine's Input, KeyCode, Touch, TouchPhase, Screen and Time; the host feeds
// input and advances time (Host.cs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		BackQuote = 96,
		Z = 122,
		Delete = 127,
		F2 = 283,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly List<KeyCode> KeysDownThisFrame = new List<KeyCode>();
		internal static readonly List<(KeyCode key, int action)> pending = new List<(KeyCode, int)>();   // 2 tap, 1 hold, 0 release
		internal static readonly List<(string name, bool down)> pendingButtons = new List<(string, bool)>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] touchList = new Touch[0];
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyCode> releaseNext = new List<KeyCode>();
		static readonly HashSet<string> buttonsHeld = new HashSet<string>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool GetButton(string name) { return buttonsHeld.Contains(name); }
		/// <summary>
		/// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis that is not set up in the input settings.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

		internal static void BeginFrame()
		{
			foreach (KeyCode k in releaseNext) if (held.Remove(k)) up.Add(k);
			releaseNext.Clear();
			foreach (var (k, action) in pending)
			{
				if (action == 0) { if (held.Remove(k)) up.Add(k); continue; }
				if (held.Add(k)) down.Add(k);
				if (action == 2) releaseNext.Add(k);
			}
			pending.Clear();
			foreach (var (name, isDown) in pendingButtons)
			{
				if (isDown) buttonsHeld.Add(name);
				else buttonsHeld.Remove(name);
			}
			pendingButtons.Clear();
			KeysDownThisFrame.Clear();
			KeysDownThisFrame.AddRange(down.Where(k => k < KeyCode.Mouse0));
		}

		internal static void EndFrame()
		{
			down.Clear(); up.Clear();
			KeysDownThisFrame.Clear();
		}

		internal static void ResetInput()
		{
			EndFrame();
			held.Clear(); releaseNext.Clear(); pending.Clear(); pendingButtons.Clear(); buttonsHeld.Clear(); axes.Clear();
			touchList = new Touch[0];
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size here is fixed at 1280 by 720 unless the host sets it; in Unity, it
		/// reports the real window or display size.
		/// </summary>
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}

	public static class Time
	{
		static double timeValue;
		static float delta;

		public static float time { get { return (float)timeValue; } }
		public static float deltaTime { get { return delta; } }
		/// <summary>
		/// This is the same as deltaTime here; Unity smooths this value over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return delta; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float frameTime)
		{
			delta = frameTime * timeScale;
			timeValue += delta;
			frameCount++;
		}

		internal static void ResetTime()
		{
			timeValue = 0;
			delta = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
