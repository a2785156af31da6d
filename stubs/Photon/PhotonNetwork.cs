// Stand-in for Photon PUN classic's PhotonNetwork: the room state of this client, network instantiate/destroy.
// The room itself is kept in PhotonHost.
using UnityEngine;

public static class PhotonNetwork
{
	public static PhotonPlayer player { get { return PhotonHost.local; } }

	public static PhotonPlayer masterClient { get { return inRoom ? PhotonPlayer.Find(PhotonHost.masterId) : null; } }

	public static bool isMasterClient { get { return inRoom && PhotonHost.masterId == player.ID; } }

	public static bool inRoom { get { return PhotonHost.inRoom; } }

	public static bool connected { get { return PhotonHost.connected; } }

	public static Room room { get { return PhotonHost.room; } }

	public static int GetPing() { return PhotonHost.Ping; }

	// The copy's PhotonViews get fresh view ids owned by the local player; null when not in a room
	// or when no such prefab was registered.
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (!inRoom)
		{
			Debug.Log("PhotonNetwork.Instantiate(" + prefabName + ") while not in a room");
			return null;
		}
		return PhotonHost.Create(prefabName, player.ID, position, rotation);
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		foreach (PhotonView view in targetGo.GetComponentsInChildren<PhotonView>(true))
		{
			PhotonView.live.Remove(view);
		}
		Object.Destroy(targetGo);
	}

	public static void LeaveRoom() { PhotonHost.LeaveRoom(); }
}
