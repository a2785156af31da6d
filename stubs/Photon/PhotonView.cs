// Stand-in for Photon PUN classic's PhotonView: a networked object's view id and owner, and RPCs by method name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	// Views whose Awake ran and which are not destroyed yet (PhotonView.Find looks here).
	internal static readonly List<PhotonView> live = new List<PhotonView>();

	public int viewID;
	public int ownerId;

	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

	// Scene views (owner 0) belong to Photon's master client.
	public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

	void Awake() { if (!live.Contains(this)) live.Add(this); }

	void OnDestroy() { live.Remove(this); }

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

	public static PhotonView Find(int viewID)
	{
		live.RemoveAll(v => v == null);
		return live.Find(v => v.viewID == viewID);
	}

	/// <summary>
	/// Only changes the id on this client; PUN's TransferOwnership also sends the new owner to the
	/// other clients.
	/// </summary>
	public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		bool master = PhotonNetwork.isMasterClient;
		bool others = target != PhotonTargets.MasterClient || !master;
		bool local = target == PhotonTargets.MasterClient ? master : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
		// Calls meant for other clients are only appended to PhotonHost.Sent here, where PUN sends
		// them over the network.
		if (others) PhotonHost.Sent.Add(new SentRpc(viewID, methodName, target, 0, parameters));
		if (local) Run(methodName, parameters, PhotonNetwork.player);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null)
			Debug.Log("PhotonView " + viewID + ": RPC " + methodName + " to a player who is not in the room");
		else if (targetPlayer.ID == PhotonNetwork.player.ID)
			Run(methodName, parameters, PhotonNetwork.player);
		else
			PhotonHost.Sent.Add(new SentRpc(viewID, methodName, null, targetPlayer.ID, parameters));
	}

	void Run(string methodName, object[] parameters, PhotonPlayer sender)
	{
		if (Execute(methodName, parameters, sender) == 0)
			Debug.Log("PhotonView " + viewID + " has no [RPC] method " + methodName + " for these arguments");
	}

	// Calls every [RPC] method of that name on the GameObject's MonoBehaviours whose parameters fit the
	// arguments' types (an optional last PhotonMessageInfo gets the sender); returns how many ran.
	internal int Execute(string methodName, object[] args, PhotonPlayer sender)
	{
		if (args == null) args = new object[0];
		int calls = 0;
		foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in MethodsOf(behaviour.GetType()))
			{
				if (method.Name != methodName || !Attribute.IsDefined(method, typeof(global::RPC))) continue;
				ParameterInfo[] ps = method.GetParameters();
				bool withInfo = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
				if (ps.Length != args.Length && !withInfo) continue;
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++)
					fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (!fits) continue;
				object[] callArgs = args;
				if (withInfo)
				{
					callArgs = new object[ps.Length];
					args.CopyTo(callArgs, 0);
					callArgs[args.Length] = new PhotonMessageInfo(sender);
				}
				Call(method, behaviour, callArgs);
				calls++;
			}
		}
		return calls;
	}

	// Runs OnPhotonSerializeView(stream, info) on the GameObject's MonoBehaviours.
	internal void Serialize(PhotonStream stream)
	{
		foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo method in MethodsOf(behaviour.GetType()))
			{
				ParameterInfo[] ps = method.GetParameters();
				if (method.Name == "OnPhotonSerializeView" && ps.Length == 2 && ps[0].ParameterType == typeof(PhotonStream) && ps[1].ParameterType == typeof(PhotonMessageInfo))
					Call(method, behaviour, new object[] { stream, new PhotonMessageInfo(owner) });
			}
		}
	}

	// Instance methods of any visibility, declared or inherited, each override counted once.
	static IEnumerable<MethodInfo> MethodsOf(Type type)
	{
		HashSet<RuntimeMethodHandle> seen = new HashSet<RuntimeMethodHandle>();
		for (; type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (seen.Add(method.GetBaseDefinition().MethodHandle)) yield return method;
	}

	static void Call(MethodInfo method, object target, object[] args)
	{
		try { method.Invoke(target, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
	}
}
