using Assets.Code;
using UnityEngine.Networking;

/// <summary>
/// What the server knows of one connected player: the name it logged in with, its connection
/// and the creature it plays.
/// </summary>
public class PlayerInstance
{
    public string Name;
    public NetworkConnection Connection;
    public LivingEntity LivingEntity;
}
