/*
 * Login message carrying only a player name, written and read as one string.
 */
using UnityEngine;
using UnityEngine.Networking;


public class PlayerLogin : MessageBase
{
	public static short OPCODE = 1003;
	public string Name;
	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(Name);
	}

	public override void Deserialize(NetworkReader reader)
	{
		Name = reader.ReadString();
	}
}
