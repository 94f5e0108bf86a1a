/*
 * Runs multiplayer hosting and joining on a NAT-traversal network manager, and keeps a
 * per-connection player registry. CustomHost starts the host and registers the login handler.
 * OnServerConnect, the login handler and OnServerAddPlayer fill Players, and the disconnect
 * callbacks clear it. OnClientConnect registers client handlers, sends the login and marks the
 * client ready, after loading the map when not hosting. The server broadcasts a player table every
 * five seconds and pushes LoadedServerSettings to remote clients. OnChangeServerSentings applies
 * edited rules and resets the ecosystem on a ten-second countdown.
 */
using System;
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.GameLogic.UI.Server;
using static Assets.Code.GameLogic.UI.Settings.Gameplay;
using Assets.Code.Maps;
using Assets.Code.UI;
using Assets.Code.UI.Extensions;
using NATTraversal;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

public class CustomNetworkManager : NATTraversal.NetworkManager
{
	
	
	/// <summary>
	/// Sets the static Instance after base setup; the static IsClient and IsServer read through it,
	/// so they fail before any Awake has run.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	private float LastSentPing = 0f;
	/// <summary>
	/// Assigned in OnClientConnect; the ping, ClientScene.Ready and the quit disconnect all go
	/// through it.
	/// </summary>
	public NetworkConnection LocalClientToServerConnection { get; private set; }
	/// <summary>
	/// Records the first connection OnServerConnect sees, treated as the host's own client, which
	/// is then skipped when settings are sent.
	/// </summary>
	public NetworkConnection ServerToLocalClientConnection { get; private set; }

	/// <summary>
	/// The settings in force, sent to clients; _changedServerSettings holds the edited set that
	/// OnChangeServerSentings promotes.
	/// </summary>
	private ServerSettingsMessage _loadedServerSettings;
	private ServerSettingsMessage _changedServerSettings;

	private static CustomNetworkManager _instance;

	public static CustomNetworkManager Instance {
		get { return _instance; }
		set { _instance = value; }
	}

	public string Map { get; set; }

	/// <summary>
	/// Returns -1 with no connection or an unset hostId (-1), the transport RTT otherwise, and the
	/// fixed value 37707 after logging if the transport reports an error.
	/// </summary>
	public float LocalClientToServerPing {
		get {
            if (LocalClientToServerConnection == null)
			{
				return -1f;
			}

            if (LocalClientToServerConnection.hostId == -1)
			{
				return -1f;
			}

            byte error;
            int time = NetworkTransport.GetCurrentRtt(Mathf.Clamp(LocalClientToServerConnection.hostId,0,9999),LocalClientToServerConnection.connectionId, out error);
            if ((NetworkError)error != NetworkError.Ok)
			{
				Debug.LogError("NETWORK ERROR:"+(NetworkError)error);
				return 37707;
			}
			return time;
		}
	}

	/// <summary>
	/// Adds the NetworkMatch component on first use and calls StartMatchMaker on every read.
	/// </summary>
	public NetworkMatch MatchMaker {
		get
		{
			if (matchMaker == null)
			{
				matchMaker = gameObject.AddComponent<NetworkMatch>();
			}
			StartMatchMaker();
			return matchMaker;
		}
	}
    private void OnApplicationQuit()
    {
        if (isClient)
        {
            LocalClientToServerConnection.Disconnect();
        }

        if (isServer)
        {
            NetworkServer.DisconnectAll();
            NetworkServer.Shutdown();
        }
    }

    public static bool IsClient => Instance.isClient;
    public static bool IsServer => Instance.isServer;

    /// <summary>
    /// True when any of the three transports (direct, punchthrough, relay) has a connected client.
    /// </summary>
    public bool isClient { 
		
		get
		{
			return (directClient != null && directClient.isConnected) 
			       || (punchthroughClient != null && punchthroughClient.isConnected)
			       || (relayClient != null && relayClient.isConnected);
		}
	}
	/// <summary>
	/// Picks the first connected client in the order direct, punchthrough, relay, or null when none
	/// is connected.
	/// </summary>
	public NetworkClient Client {
		
		get
		{
			return (directClient != null && directClient.isConnected) ? directClient
				: (punchthroughClient != null && punchthroughClient.isConnected) ? punchthroughClient
				: (relayClient != null && relayClient.isConnected) ? relayClient
				: null;
		}
	}
	public bool isServer => NetworkServer.active;

	/// <summary>
	/// Countdown in seconds until the next player-table broadcast.
	/// </summary>
	private float _tableUpdateTimer = 5f;
    /// <summary>
    /// Entries are created by whichever comes first of OnServerConnect, the login handler or
    /// OnServerAddPlayer, and are removed only in OnServerDisconnect.
    /// </summary>
    public Dictionary<NetworkConnection,PlayerInstance> Players = new Dictionary<NetworkConnection, PlayerInstance>();
    /// <summary>
    /// On the server, builds four parallel arrays in the dictionary's enumeration order, so index i
    /// describes one player across Names, Fish, Levels and Pings.
    /// </summary>
    public override void Update()
    {
	    base.Update();
	    
	    if (isServer)
	    {
		    _tableUpdateTimer -= Time.deltaTime;
		    if (_tableUpdateTimer < 0)
		    {
			    // Resets to 5 instead of adding 5, so any overshoot past zero is dropped.
			    _tableUpdateTimer = 5f;
			    PlayerTableMessage packet = new PlayerTableMessage();
			    
			    int playerCount = Players.Count;
			    packet.Names = new string[playerCount];
			    packet.Fish = new string[playerCount];
			    packet.Levels = new int[playerCount];
			    packet.Pings = new int[playerCount];
			    int i = 0;
			    
			    foreach (var kvp in Players)
			    {
				    packet.Names[i] = kvp.Value.Name;
				    // A player with no creature shows "-" and level 0.
				    packet.Fish[i] = kvp.Value.LivingEntity != null ? kvp.Value.LivingEntity.name : "-";
				    byte error;
				    // The error code is not checked, so a failed lookup still stores whatever the
				    // call returned.
				    packet.Pings[i] = NetworkTransport.GetCurrentRtt(Mathf.Clamp(kvp.Key.hostId,0,9999),kvp.Key.connectionId, out error);
				    packet.Levels[i] = kvp.Value.LivingEntity != null ? kvp.Value.LivingEntity.Level : 0;
				    i++;
			    }
			    NetworkServer.SendToAll(PlayerTableMessage.OPCODE, packet);
		    }
		    
	    }

	    
	    
    }

    /// <summary>
    /// Encodes name, map and mode into the match name joined by '#', with a trailing '#'; e.g.
    /// "Reef", "Ocean", mode Survival gives "Reef#Ocean#Survival#".
    /// </summary>
    public void CustomHost(string name, uint size, string map, Mode mode, string password)
	{
		if (matchMaker == null)
		{
			matchMaker = gameObject.AddComponent<NetworkMatch>();
		}
		StartMatchMaker();


		Debug.Log("starting new server: max players" + size);
		StartHostAll(name + "#" + map + "#" + mode + "#", size, true,password,0,0,0);
		

		// Repeated logins from one connection overwrite the name instead of adding entries.
		NetworkServer.RegisterHandler(PlayerLogin.OPCODE, (NetworkMessage msg) =>
		{
			var loginPacket = msg.ReadMessage<PlayerLogin>();
			if (!Players.ContainsKey(msg.conn))
			{
				Players.Add(msg.conn,new PlayerInstance());
			}

			Players[msg.conn].Name = loginPacket.Name;
			Players[msg.conn].Connection = msg.conn;
		});

	}

	
	

    public override void OnDoneConnectingToFacilitator(ulong guid)
    {
        // A guid of 0 is taken as a failed facilitator connection.
        if (guid == 0)
		{
			Debug.Log("Failed to connect to Facilitator");
		}
		else
		{
			Debug.Log("Facilitator connected");
		}
    }

    public override void OnServerReady(NetworkConnection conn)
    {
	    Debug.Log("OnServerReady: "+conn.isReady);
	    base.OnServerReady(conn);
    }

    public ServerSettingsMessage LoadedServerSettings
    {
	    get
	    {
		    if (_loadedServerSettings==null)
		    {
			    _loadedServerSettings = new ServerSettingsMessage();
		    }
		    return _loadedServerSettings;
	    }
	    set { _loadedServerSettings = value; }
    }
    public ServerSettingsMessage ChangedServerSettings
    {
	    get
	    {
		    if (_changedServerSettings==null)
		    {
			    _changedServerSettings = new ServerSettingsMessage();
		    }
		    return _changedServerSettings;
	    }
	    set { _changedServerSettings = value; }
    }

    /// <summary>
    /// After the assignment both properties refer to one object, so later edits through
    /// ChangedServerSettings also change the loaded settings.
    /// </summary>
    public void OnChangeServerSentings()
    {
	    
	    LoadedServerSettings = ChangedServerSettings;
	    NetworkServer.SendToAll(ServerSettingsMessage.OPCODE,LoadedServerSettings);
	    NetworkServer.SendToAll(ServerMessage.OPCODE,new ServerMessage(){Message = "Server host has changed the rules.\nEcosystem will be reset in 10 seconds."});
	    // With i from 9 down to 1, the message sent after 10-i seconds reads i seconds left: 9 at
	    // 1 s and 1 at 9 s. The copy gives each closure its own value.
	    for (int i = 9; i >0 ; i--)
	    {
		    int secondsLeft = i;
		    RunOnUnity.RunDelayed(10-i,()=>
		    {
			    NetworkServer.SendToAll(ServerMessage.OPCODE,new ServerMessage(){Message="Server host has changed the rules.\nEcosystem will be reset in "+secondsLeft+" seconds."});
		    });
	    }
	    // Destroys every active thing at 9 s and again one second later, then announces the reset;
	    // either step throws if hosting has stopped.
	    RunOnUnity.RunDelayed(9, () =>
	    {
		    if (!isServer)
		    {
			    throw new Exception("Is not server");
		    }
		    foreach (var thing in Assets.Code.Maps.Map.Instance.ActiveThings)
		    {
			    if (thing!=null)
			    {
				    Destroy(thing.gameObject);
			    }
		    }
		    
		    RunOnUnity.RunDelayed(1, () =>
		    {
			    if (!isServer)
			    {
				    throw new Exception("Is not server");
			    }
			    foreach (var thing in Assets.Code.Maps.Map.Instance.ActiveThings)
			    {
				    if (thing!=null)
				    {
					    Destroy(thing.gameObject);
				    }
			    }
			    NetworkServer.SendToAll(ServerMessage.OPCODE,new ServerMessage(){Message="Ecosystem has been reset."});
		    });
	    });
    }


    /// <summary>
    /// Reads the spawn request from the add-player message. An empty path or a prefab without a
    /// LivingEntity logs a warning and spawns nothing.
    /// </summary>
    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader reader)
    {
	    var request = reader.ReadMessage<FishSpawnRequestMessage>();
	    Debug.Log("on server add player: [" + request.livingEntityPath+ "] skin: " + request.skin);
	    if (string.IsNullOrEmpty(request.livingEntityPath))
	    {
		    Debug.LogWarning("on server add player: empty fish path");
		    return;
	    }
	    GameObject prefab = Resources.Load<GameObject>(request.livingEntityPath);
	    LivingEntity entity = prefab != null ? prefab.GetComponent<LivingEntity>() : null;
	    if (entity == null)
	    {
		    Debug.LogWarning("on server add player: no fish at [" + request.livingEntityPath + "]");
		    return;
	    }
	    NpcGenerator generator = Assets.Code.Maps.Map.Instance.GetComponent<NpcGenerator>();
	    ActiveThing thing = generator.SpawnANetworkPlayer(entity,request.skin,conn,playerControllerId);
	    if (!Players.ContainsKey(conn))
	    {
		    Players.Add(conn,new PlayerInstance());
	    }

	    // The `as` cast stores null if the spawned thing is not a LivingEntity.
	    Players[conn].LivingEntity = thing as LivingEntity;

	}

    /// <summary>
    /// The first connection to arrive is recorded as the local one; every other connection is sent
    /// the current settings at once.
    /// </summary>
    public override void OnServerConnect(NetworkConnection conn)
    {
	    base.OnServerConnect(conn);
	    Debug.Log("OnServerConnect");
	    if (ServerToLocalClientConnection == null)
	    {
		    ServerToLocalClientConnection = conn;
	    }
	    
	    if (!Players.ContainsKey(conn))
	    {
		    Players.Add(conn,new PlayerInstance());
	    }

	    if (conn != ServerToLocalClientConnection)
	    {
		    conn.Send(ServerSettingsMessage.OPCODE,LoadedServerSettings);
	    }
    }

    /// <summary>
    /// Resets currency and registers the handlers before sending the Steam persona name as the
    /// login. The host readies at once, while a remote client readies only after the map loads.
    /// </summary>
    public override void OnClientConnect(NetworkConnection conn)
    {
		LocalClientToServerConnection = conn;
		Debug.Log("OnClientConnect");
		PlayerCurrency.Amount = 0;
		
		client.RegisterHandler(PlayerTableMessage.OPCODE, (NetworkMessage msg) =>
		{
			PlayerTableMessage packet = msg.ReadMessage<PlayerTableMessage>();
			MultiplayerTable.Instance.Packet = packet;
		});
		client.RegisterHandler(ServerMessage.OPCODE, (NetworkMessage msg) =>
		{
			ServerMessage packet = msg.ReadMessage<ServerMessage>();
			// Reuses the last notification's label so countdown messages update one dialogue;
			// otherwise it shows a new one for 11 seconds.
			if (lastMessageDialogue != null)
			{
				lastMessageDialogue.label.text = packet.Message;
			}
			else
			{
				lastMessageDialogue = NotifyDialogue.ShowNotify(packet.Message,11f);
			}
		});
		client.RegisterHandler(ServerSettingsMessage.OPCODE, (NetworkMessage msg) =>
		{
			ServerSettingsMessage packet = msg.ReadMessage<ServerSettingsMessage>();
			if (isServer)
			{
				// The host is skipped because its settings are the ones being broadcast.
				return;// they have our settings.
			}
			Debug.Log("RecievedServerSettings");
			// Clears the chosen creature, since the new settings may no longer allow it.
			FishSelectButton.CurrentlySelectedLivingEntity = null;
			LoadedServerSettings = packet;
			
		});
		client.Send(PlayerLogin.OPCODE,new PlayerLogin(){Name = SteamFriends.GetPersonaName()});
		if (isServer)
		{
			ClientScene.Ready(LocalClientToServerConnection);
		}
		else
		{
			// After the map loads, removes the UI camera's AudioListener, hides the server
			// settings button and closes open dialogues.
			LoadingScreen.Load(Map, () =>
			{
				  ClientScene.Ready(LocalClientToServerConnection);
				  if (UICamera.Instance.GetComponent<AudioListener>()!=null)
				  {
					  Destroy(UICamera.Instance.GetComponent<AudioListener>());
				  }
				  ServerSettingsButton.Instance.gameObject.SetActive(false);
				  Dialogue.CloseAll();
			});
		}
		
	}

    public override void OnServerRemovePlayer(NetworkConnection conn, UnityEngine.Networking.PlayerController player)
    {
	    // Turns the player's creature into meat.
	    if (Players.ContainsKey(conn))
	    {
		    if (Players[conn].LivingEntity != null)
		    {
			    Players[conn].LivingEntity.BreakIntoMeat();
		    }
		    // The connection stays logged in (its name) for the creature it asks for next.
		    Players[conn].LivingEntity = null;
	    }
	    Debug.Log("OnServerRemovePlayer");
	    
    }

	/// <summary>
	/// Breaks the creature into meat and drops the whole entry, name included.
	/// </summary>
	public override void OnServerDisconnect(NetworkConnection conn)
	{
		Debug.Log("OnServerDisconnect");
		if (Players.ContainsKey(conn))
		{
			if (Players[conn].LivingEntity != null)
			{
				Players[conn].LivingEntity.BreakIntoMeat();
			}
			Players.Remove(conn);
		}
		
	}

	public override void OnClientDisconnect(NetworkConnection conn)
	{
		base.OnClientDisconnect(conn);
		Dialogue.ShowOk("Disconnected from server.");
		
		
	}

	

    /// <summary>
    /// Kept so later server messages rewrite one dialogue instead of stacking new ones.
    /// </summary>
    private NotifyDialogue lastMessageDialogue;


	private static NetworkMessageDelegate hl;
}
