// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (messages found by name,
// lifecycle, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Component, Behaviour and MonoBehaviour run the lifecycle through Host. Activate and
	/// Deactivate send Awake, OnEnable and OnDisable by name. Coroutine walks a stack of nested
	/// enumerators that Host resumes each frame after Update, and again after OnGUI for
	/// WaitForEndOfFrame.
	/// </summary>
	public class Component : Object
	{
		internal GameObject gameObjectValue;
		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue?.transform; } }
		public override string name { get { return gameObjectValue?.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; } }
		/// <summary>
		/// This is a plain string comparison, so an undefined tag simply gives false, whereas Unity
		/// reports an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return gameObjectValue.tag == tag; }

		public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }

		internal virtual void EngineUpdate(float deltaTime) {}
		internal virtual void OnAfterClone() {}

		internal virtual void DestroyNow()
		{
			if (destroyed) return;
			destroyed = true;
			gameObjectValue?.components.Remove(this);
			Host.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour mb && !destroyed && gameObject.activeInHierarchy)
				{
					if (value) mb.Activate(); else mb.Deactivate(false);
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledCalled, started;

		internal void Activate()
		{
			if (!awoken) { awoken = true; Host.Send(this, "Awake"); }
			if (destroyed || !enabledValue || enabledCalled || !gameObject.activeInHierarchy) return;
			enabledCalled = true;
			Host.Send(this, "OnEnable");
		}

		// Called when the behaviour is disabled or its object leaves the hierarchy's active part.
		internal void Deactivate(bool objectInactive)
		{
			if (objectInactive) Host.StopCoroutines(this, null);
			if (!enabledCalled) return;
			enabledCalled = false;
			Host.Send(this, "OnDisable");
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			Deactivate(true);
			if (awoken) Host.Send(this, "OnDestroy");
			base.DestroyNow();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Host.coroutines.Add(co);
			co.Step(false);
			return co;
		}
	}

	public class YieldInstruction {}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() {}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator first;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		object wait;          // null, WaitForSeconds time, CustomYieldInstruction, Coroutine
		float until;
		int yieldedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; first = routine; stack.Push(routine); }

		// Whether this coroutine may resume now (endOfFrame: the WaitForEndOfFrame pass).
		internal bool Ready(bool endOfFramePass)
		{
			if (done) return false;
			if (endOfFrame) return endOfFramePass;
			if (endOfFramePass || Time.frameCount <= yieldedFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= until;
			if (wait is CustomYieldInstruction cy) return !cy.keepWaiting;
			if (wait is Coroutine co) return co.done;
			return true;
		}

		internal void Step(bool check = true)
		{
			if (check && (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)) { done = true; return; }
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { done = true; Host.Report(e, owner, "coroutine " + first.GetType().Name); return; }
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				endOfFrame = y is WaitForEndOfFrame;
				wait = y;
				if (y is WaitForSeconds ws) until = Time.time + ws.seconds;
				yieldedFrame = Time.frameCount;
				return;
			}
			done = true;
		}
	}
}
