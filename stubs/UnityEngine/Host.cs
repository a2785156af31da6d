// Host side of the engine stand-in (what the Unity player does): the frame loop, resets, scenes,
// registered assets, input feeding, message sending to scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Host
	{
		public static float FrameTime = 1f / 60f;
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> Screenshots = new List<string>();

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static string pendingLevel;

		public static void Reset(string persistentDataPath = null)
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (go.transform.parentValue == null && (!go.dontDestroy || go.isAsset)) go.DestroyNow();
			pendingDestroys.Clear();
			coroutines.RemoveAll(c => c.done || Object.IsNull(c.owner));
			Physics.overlaps.Clear();
			scenes.Clear();
			resources.Clear();
			pendingLevel = null;
			FrameTime = 1f / 60f;
			Time.ResetTime();
			Input.ResetInput();
			ResetGui();
			Random.InitState(0);
			Screen.width = 1280;
			Screen.height = 720;
			Application.persistentDataPathValue = persistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPathValue);
			PlayerPrefs.Load();
			Application.loadedLevelName = "";
			Application.loadedLevel = -1;
			Exceptions.Clear();
			OpenedUrls.Clear();
			Screenshots.Clear();
		}

		// ---- frames ----
		public static void Run(float seconds)
		{
			// Frames are rounded up with a small tolerance, so Run(0.5) at 1/60 gives 30 frames,
			// not 31 from float error.
			Step(Math.Max(0, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.awoken && !mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
			foreach (Component c in components.ToArray())
			{
				if (c.destroyed || !c.gameObject.activeInHierarchy || c is Behaviour b && !b.enabled) continue;
				try { c.EngineUpdate(Time.deltaTime); }
				catch (Exception e) { Report(e, c, "EngineUpdate"); }
			}
			Physics.UpdateTriggers();
			BeginGuiFrame();
			foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled) Send(mb, "OnGUI");
			EndGuiFrame();
			RunCoroutines(true);
			DestroyDue();
			Input.EndFrame();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		static MonoBehaviour[] Behaviours() { return components.OfType<MonoBehaviour>().ToArray(); }

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray()) if (co.Ready(endOfFrame)) co.Step();
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner && (routine == null || co.first == routine)) co.done = true;
		}

		static void DestroyDue()
		{
			while (true)
			{
				// The loop repeats so that destroys queued while these objects are destroyed, if
				// already due, run in the same frame.
				var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
				if (due.Count == 0) return;
				pendingDestroys.RemoveAll(p => p.Value <= Time.time);
				foreach (var p in due) Object.DestroyImmediate(p.Key);
			}
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
			return methods[key] = m;
		}

		// Calls a message on a behaviour; exceptions are logged and counted, the loop goes on.
		internal static void Send(MonoBehaviour mb, string method, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), method, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, args.Length == 0 ? null : args);
				if (r is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException ?? e, mb, method); }
			catch (ArgumentException e) { Report(e, mb, method); }
		}

		internal static void Report(Exception e, Object context, string method)
		{
			Console.Error.WriteLine(e.GetType().Name + " in " + context?.GetType().Name + "." + method + ": " + e.Message + Environment.NewLine + e.StackTrace);
			Exceptions.Add(e);
		}

		public static void Broadcast(string method, params object[] args)
		{
			args = args ?? new object[0];
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, method, args);
		}

		// ---- scenes and assets ----
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name);
			go.isAsset = true;
			go.wasActive = false;
			return go;
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in gameObjects.ToArray())
				if (go.transform.parentValue == null && !go.dontDestroy && !go.isAsset) go.DestroyNow();
			Application.loadedLevelName = name;
			// An unregistered name leaves loadedLevel at -1 and an empty scene, whereas Unity
			// would refuse to load it.
			Application.loadedLevel = scenes.FindIndex(s => s.Key == name);
			if (Application.loadedLevel >= 0) scenes[Application.loadedLevel].Value?.Invoke();
		}

		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

		// ---- input ----
		public static void PressKey(KeyCode key) { Input.pending.Add((key, 2)); }
		public static void HoldKey(KeyCode key, bool down) { Input.pending.Add((key, down ? 1 : 0)); }
		public static void PressMouse(int button) { PressKey(KeyCode.Mouse0 + button); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetButton(string name, bool down) { Input.pendingButtons.Add((name, down)); }
		public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }
		public static void ScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
	}
}
