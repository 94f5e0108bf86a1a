/*
 * Spawn request carrying a creature resource path and a skin index; OnServerAddPlayer reads it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class FishSpawnRequestMessage : MessageBase
{
	public string livingEntityPath;
	public int skin;
	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(livingEntityPath);
		writer.WritePackedUInt32((uint)skin);
	}

	public override void Deserialize(NetworkReader reader)
	{
		livingEntityPath = reader.ReadString();
		skin = (int)reader.ReadPackedUInt32();
	}
}
