// Stand-in for Photon PUN classic's PhotonPlayer: a player of the room, by actor id.
public class PhotonPlayer
{
	public readonly int ID;
	public string name;
	public readonly bool isLocal;

	internal PhotonPlayer(int id, string name, bool isLocal)
	{
		ID = id;
		this.name = name;
		this.isLocal = isLocal;
	}

	public static PhotonPlayer Find(int ID)
	{
		PhotonPlayer player;
		return PhotonHost.players.TryGetValue(ID, out player) ? player : null;
	}
}
