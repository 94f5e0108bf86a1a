/*
 * Free-text server announcement shown to clients, written and read as one string.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ServerMessage : MessageBase
{
	public static short OPCODE = 1001;
	public string Message;
	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(Message);
	}

	public override void Deserialize(NetworkReader reader)
	{
		Message = reader.ReadString();
	}
}
