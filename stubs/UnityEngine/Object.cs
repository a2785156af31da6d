// Stand-in for the Unity engine's Object: identity, "destroyed == null", Destroy, Instantiate
// (object tree copy with references inside the tree pointed at the copies), FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return id; }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		protected internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++nextId;
			o.destroyed = false;
			return o;
		}

		// ---- destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Host.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
			else if (obj is Component c) c.DestroyNow();
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!IsNull(go)) go.transform.root.gameObject.dontDestroy = true;
		}

		// ---- find ----
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type))
				list.AddRange(Host.gameObjects.Where(g => g.activeInHierarchy));
			else
				foreach (Component c in Host.components)
					if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) list.Add(c);
			return list.ToArray();
		}

		// ---- instantiate ----
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.CloneAsset();

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(src, map, pairs);
			root.name = src.name + "(Clone)";
			var fieldCopier = new FieldCopier(map);
			foreach (var p in pairs) fieldCopier.CopyFields(p.Key, p.Value);
			foreach (var p in pairs) p.Value.OnAfterClone();

			Transform rt = root.transform;
			rt.position = position ?? src.transform.position;
			rt.rotation = rotation ?? src.transform.rotation;
			root.RefreshActive();
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelf;
			go.wasActive = false;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.localPositionValue = st.localPosition;
			t.localRotationValue = st.localRotation;
			t.localScaleValue = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = go.CreateComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabled;
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.children.ToArray())
			{
				GameObject cc = CopyTree(child.gameObject, map, pairs);
				cc.transform.Attach(t);
			}
			return go;
		}

		// Copies instance fields declared below Component; references into the copied tree go to the copies.
		class FieldCopier
		{
			readonly Dictionary<object, object> map;
			public FieldCopier(Dictionary<object, object> map) { this.map = map; }

			/// <summary>
			/// Every instance field is copied here, including private fields that are not
			/// serialized and delegates, which are shared as they are. Reference objects other than
			/// arrays, Lists and Dictionaries are shared, not cloned. Unity's Instantiate copies
			/// only serialized fields, and it does not serialize Dictionaries, so a clone in Unity
			/// can hold different values from a clone made here.
			/// </summary>
			public void CopyFields(object from, object to)
			{
				for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(to, Copy(f.GetValue(from)));
			}

			object Copy(object v)
			{
				if (v == null) return null;
				if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
				Type t = v.GetType();
				if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
				if (map.TryGetValue(v, out object done)) return done;
				if (v is Array a)
				{
					Array na = Array.CreateInstance(t.GetElementType(), a.Length);
					map[v] = na;
					for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i)), i);
					return na;
				}
				if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
				{
					object n = Activator.CreateInstance(t);
					map[v] = n;
					if (v is IDictionary d) foreach (DictionaryEntry e in d) ((IDictionary)n)[e.Key] = Copy(e.Value);
					else foreach (object e in (IList)v) ((IList)n).Add(Copy(e));
					return n;
				}
				return v;
			}
		}
	}

	// Attributes the scripts carry (inspector hints; no behaviour).
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
}
