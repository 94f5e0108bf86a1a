/*
 * Player table broadcast every five seconds, one array entry per player.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerTableMessage : MessageBase
{
	public static short OPCODE = 1002;
	
	public string[] Names;
	public int[] Pings;
	public string[] Fish;
	public int[] Levels;
}
