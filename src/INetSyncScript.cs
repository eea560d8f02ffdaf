using UnityEngine;

/// <summary>
/// A script whose own state NetSyncObject sends and receives along with the synced transforms.
/// </summary>
public interface INetSyncScript
{
	/// <summary>
	/// Called on every synced tick; writes the state when the stream is writing, reads it back in
	/// the same order when it is reading.
	/// </summary>
	void OnSerializeNetSyncScript(BitStream stream, NetworkMessageInfo info);
}
