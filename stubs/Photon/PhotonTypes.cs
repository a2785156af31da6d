// Stand-in for Photon PUN classic's small types: PhotonTargets, the RPC attribute, PhotonMessageInfo, PhotonStream and Room.
using System;
using System.Collections.Generic;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class RPC : Attribute {}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

// Writing: SendNext appends values; reading: ReceiveNext hands them back in order.
public class PhotonStream
{
	readonly List<object> values = new List<object>();
	int readIndex;

	public bool isWriting { get; private set; }

	public PhotonStream(bool write, object[] incoming)
	{
		isWriting = write;
		if (incoming != null) values.AddRange(incoming);
	}

	public void SendNext(object obj) { values.Add(obj); }

	public object ReceiveNext()
	{
		if (readIndex >= values.Count) throw new InvalidOperationException("PhotonStream: no more values to read (" + values.Count + " sent)");
		return values[readIndex++];
	}

	internal object[] ToArray() { return values.ToArray(); }
}

public class Room
{
	public string name;
	public bool open = true;

	internal Room(string name) { this.name = name; }
}
