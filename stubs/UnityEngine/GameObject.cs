// Stand-in for the Unity engine's GameObject: components, activation (Awake/OnEnable/OnDisable),
// Find, CreatePrimitive, destruction of the object with its children.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// GameObject keeps its components in a list and mirrors Unity's lifecycle. RefreshActive
	/// compares activeInHierarchy with wasActive to send OnEnable or OnDisable through the tree.
	/// Destruction disables the tree, then destroys children first. Only the Cube primitive exists
	/// here, unlike Unity's enum, which also has Sphere, Capsule and others.
	/// </summary>
	public enum PrimitiveType { Cube = 3 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool wasActive;      // activeInHierarchy as last seen by the lifecycle
		internal bool isAsset;        // prefab root: it and everything under it never runs
		internal bool dontDestroy;
		Transform trans;

		public GameObject(string name)
		{
			this.name = name;
			trans = new Transform();
			trans.gameObjectValue = this;
			components.Add(trans);
			Host.components.Add(trans);
			Host.gameObjects.Add(this);
			wasActive = true;
		}

		/// <summary>
		/// Any tag or layer value is accepted, whereas Unity rejects tags that are not defined and
		/// layers outside 0 to 31.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get { return trans; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue) return false;
				Transform p = trans.parentValue;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (destroyed || activeSelfValue == value) return;
			activeSelfValue = value;
			RefreshActive();
		}

		// Runs Awake/OnEnable or OnDisable where activeInHierarchy changed, in this object and below.
		internal void RefreshActive()
		{
			if (destroyed) return;
			bool now = activeInHierarchy;
			if (now != wasActive)
			{
				wasActive = now;
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb) { if (now) mb.Activate(); else mb.Deactivate(true); }
			}
			foreach (Transform child in trans.children.ToArray()) child.gameObject.RefreshActive();
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = CreateComponent(type);
			if (c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
			return c;
		}

		internal Component CreateComponent(Type type)
		{
			if (type == typeof(Transform)) throw new ArgumentException("A GameObject has exactly one Transform.");
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectValue = this;
			components.Add(c);
			Host.components.Add(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t) return t; return default(T); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive, true);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive, bool top)
		{
			if (!top && !includeInactive && !go.activeSelf) return;
			list.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.trans.children) Collect(child.gameObject, list, includeInactive, false);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = trans; t != null; t = t.parentValue) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		// ---- find / create ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Host.gameObjects.ToArray())
			{
				if (go.name != parts[0] || !go.activeInHierarchy || rootOnly && go.trans.parentValue != null) continue;
				if (parts.Length == 1) return go;
				Transform t = go.trans.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Unity also adds a MeshFilter, but here the cube gets only a MeshRenderer and a
			// BoxCollider.
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		// ---- destroy ----
		internal void DestroyNow()
		{
			if (destroyed) return;
			if (wasActive) { wasActive = false; DisableTree(this); }
			DestroyTree(this);
			trans.parentValue?.children.Remove(trans);
			trans.parentValue = null;
		}
		static void DisableTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) mb.Deactivate(true);
			foreach (Transform child in go.trans.children.ToArray()) { child.gameObject.wasActive = false; DisableTree(child.gameObject); }
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.trans.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) c.DestroyNow();
			go.destroyed = true;
			Host.gameObjects.Remove(go);
		}
	}
}
