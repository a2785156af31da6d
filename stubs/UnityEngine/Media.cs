// Stand-in for the Unity engine's Animator, AudioSource, AudioClip, NavMeshAgent, NavMeshPathStatus, Debug and WWW.
// Animator keeps its parameters; audio times its plays against scaled time; the agent walks straight to its
// destination; WWW makes a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Animator : Behaviour {
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, bool> bools = new Dictionary<int, bool>();
		Dictionary<int, int> ints = new Dictionary<int, int>();
		public float speed = 1f;

		public static int StringToHash(string name) => (int)Texture2D.Crc32(System.Text.Encoding.UTF8.GetBytes(name ?? ""));

		public void SetFloat(string name, float v) => SetFloat(StringToHash(name), v);
		public void SetFloat(int id, float v) { floats[id] = v; }
		public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
		public void SetBool(int id, bool v) { bools[id] = v; }
		public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
		public void SetInteger(int id, int v) { ints[id] = v; }
		// No state machine consumes triggers here: a set trigger reads true through GetBool.
		public void SetTrigger(int id) => SetBool(id, true);
	}

	public class AudioClip : Object {
		public float length = 1f;
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		bool playing, paused;
		float startTime, remaining;

		public bool isPlaying => playing && !paused && (loop || Time.time < startTime + remaining);

		public void Play() => PlayDelayed(0f);
		public void PlayDelayed(float delay) {
			playing = true;
			paused = false;
			startTime = Time.time;
			remaining = Math.Max(0f, delay) + (clip != null ? clip.length : 0f);
		}
		public void Pause() {
			if (!playing || paused) return;
			remaining = Math.Max(0f, startTime + remaining - Time.time);
			paused = true;
		}
		/// <summary>
		/// The body is empty, so nothing plays. In Unity, this creates a temporary GameObject with
		/// an AudioSource that plays the clip at the given position and is then destroyed.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool isStopped;
		public NavMeshPathStatus pathStatus = NavMeshPathStatus.PathComplete;
		Vector3 target;
		bool hasTarget;

		/// <summary>
		/// The destination is always accepted and the agent then moves straight toward it, ignoring
		/// any navigation mesh. Unity's agent plans a path on the NavMesh and returns false when
		/// the request fails, for example when the agent is not on a NavMesh.
		/// </summary>
		public bool SetDestination(Vector3 p) { target = p; hasTarget = true; return true; }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }

		internal override void EngineUpdate(float deltaTime) {
			if (isStopped || !hasTarget) return;
			Vector3 pos = transform.position;
			if (Vector3.Distance(pos, target) <= stoppingDistance) return;
			transform.position = Vector3.MoveTowards(pos, target, speed * deltaTime);
			if (transform.position == target) hasTarget = false;
		}
	}

	public static class Debug {
		static void Write(string prefix, object message) {
			string s = prefix + (message == null ? "Null" : message.ToString());
			System.Console.Out.WriteLine(s);
		}
		public static void Log(object message) => Write("", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) {}
	}

	// A coroutine that yields a WWW waits until the download has finished.
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<(byte[] body, string error)> task;
		public readonly string url;

		public WWW(string url) {
			this.url = url;
			task = Fetch(url);
		}

		static async Task<(byte[], string)> Fetch(string url) {
			try {
				using (HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false)) {
					byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return r.IsSuccessStatusCode ? (body, null) : (body, (int)r.StatusCode + " " + r.ReasonPhrase);
				}
			} catch (Exception e) {
				return (new byte[0], e.InnerException != null ? e.InnerException.Message : e.Message);
			}
		}

		public bool isDone => task.IsCompleted;
		public override bool keepWaiting => !isDone;
		// Reading a result before the download ends waits for it.
		public string error => task.Result.error;
		public byte[] bytes => task.Result.body;
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public void Dispose() {}
	}
}
