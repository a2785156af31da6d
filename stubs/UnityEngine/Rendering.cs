// Stand-in for the Unity engine's rendering types: Texture, Texture2D, Material, Shader, Renderer (Mesh/Skinned),
// Camera (pinhole or orthographic projection), Light, TextMesh, LODGroup, ParticleSystem, RenderSettings, Collider2D.
// Nothing is drawn; the values are kept so the game and the host can read them back.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Rendering {
	/// <summary>
	/// Rendering types that only hold values: materials keep named properties in dictionaries,
	/// renderers copy a shared material on first per-instance access, and cameras map points with a
	/// plain projection.
	/// </summary>
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine {
	using UnityEngine.Rendering;

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		protected int w, h;
		public virtual int width { get => w; set => w = value; }
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture {
		public TextureFormat format = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; }

		// Takes the size from a PNG's IHDR chunk; anything else is refused.
		public bool LoadImage(byte[] data) {
			byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
			w = BigEndian(data, 16);
			h = BigEndian(data, 20);
			return true;
		}

		public void Apply() {}

		static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		internal static uint Crc32(byte[] data) {
			uint c = 0xFFFFFFFF;
			foreach (byte b in data) {
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Always returns a new Shader, where Unity returns null for a name it does not know.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object {
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader;
			name = source.name;
			CopyValues(source);
		}

		void CopyValues(Material source) {
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		protected internal override Object CloneAsset() {
			Material m = (Material)base.CloneAsset();
			m.CopyValues(this);
			return m;
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetTexture(string name, Texture t) { textures[name] = t; }
		public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
		public void SetTextureOffset(string name, Vector2 o) { offsets[name] = o; }
		public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 o) ? o : Vector2.zero;
		public void SetFloat(string name, float v) { floats[name] = v; }
		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetColor(string name, Color c) { colors[name] = c; }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
	}

	// A renderer's material becomes its own copy the first time .material / .materials is read.
	public class Renderer : Component {
		Material[] mats = new Material[0];
		bool[] owned = new bool[0];
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;

		Material Own(int i) {
			if (!owned[i] && mats[i] != null) {
				mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
				owned[i] = true;
			}
			return mats[i];
		}

		public Material sharedMaterial {
			get => mats.Length > 0 ? mats[0] : null;
			set {
				if (mats.Length == 0) { mats = new Material[1]; owned = new bool[1]; }
				else { mats = (Material[])mats.Clone(); owned = (bool[])owned.Clone(); }
				mats[0] = value;
				owned[0] = false;
			}
		}
		public Material material { get => mats.Length > 0 ? Own(0) : null; set => sharedMaterial = value; }

		public Material[] sharedMaterials {
			get => (Material[])mats.Clone();
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); owned = new bool[mats.Length]; }
		}
		public Material[] materials {
			get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
			set => sharedMaterials = value;
		}

		/// <summary>
		/// A box the size of the object's lossy scale at its position, not the mesh's bounds as
		/// Unity gives.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

		internal override void OnAfterClone() {
			mats = (Material[])mats.Clone();
			owned = new bool[mats.Length];
		}
	}

	public class MeshRenderer : Renderer {}
	public class SkinnedMeshRenderer : Renderer {}

	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		static IEnumerable<Camera> Live() {
			foreach (Camera c in Object.FindObjectsOfType<Camera>())
				if (c != null && c.enabled && c.gameObject.activeInHierarchy) yield return c;
		}

		public static Camera main {
			get {
				foreach (Camera c in Live()) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera[] allCameras => new List<Camera>(Live()).ToArray();

		public bool orthographic;
		public float orthographicSize = 5f;

		// Pinhole camera over the whole screen (orthographic: the screen spans the position ± orthographicSize
		// vertically): screen x,y in pixels (origin bottom left), z = distance along forward.
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float sw = Screen.width, sh = Screen.height;
			float z = local.z;
			float h = orthographic ? orthographicSize : (Math.Abs(z) < 1e-6f ? 1e-6f : z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float ny = local.y / h, nx = local.x / (h * sw / sh);
			return new Vector3((nx + 1) * 0.5f * sw, (ny + 1) * 0.5f * sh, z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) {
			float sw = Screen.width, sh = Screen.height;
			float h = orthographic ? orthographicSize : s.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float nx = s.x / sw * 2 - 1, ny = s.y / sh * 2 - 1;
			Vector3 local = new Vector3(nx * h * sw / sh, ny * h, s.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Light : Behaviour {}

	public class TextMesh : Component {
		public string text = "";
	}

	public class LODGroup : Component {}

	public class ParticleSystem : Component {
		public float startDelay;
	}

	public static class RenderSettings {
		public static Color fogColor = Color.gray;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public class Collider2D : Behaviour {
		/// <summary>
		/// The same position-and-scale box as Renderer.bounds, not the collider's shape as in
		/// Unity.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
	}
}
