/*
 * Carries the server rules: experience rate, level cap and per-creature spawn limits, written and
 * read field by field in a fixed order that must match on both ends.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Libaries.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerSettingsMessage : MessageBase
{
    public class FishSetting
    {
	    public bool AllowPlayerSpawn;
	    public bool AllowBotSpawn;
	    public int MinCount;
	    public int MaxCount;
	    public int Price;
	    
    }
    
    public static short OPCODE = 1000;
    
	public float ExperienceRate;
    /// <summary>
    /// Keyed by creature name and created empty on first read, so it is never null.
    /// </summary>
    private Dictionary<string,FishSetting> _fishSpawnsEnabled;
    public int MaxLevel = 10;

    public Dictionary<string, FishSetting> FishSpawnsEnabled
    {
	    get
	    {
			    if (_fishSpawnsEnabled==null)
			    {
				    _fishSpawnsEnabled = new Dictionary<string, FishSetting>();
			    }

		    return _fishSpawnsEnabled;
	    }
    }


    /// <summary>
    /// Overwrites ExperienceRate with the value from ServerSettings.Instance before writing it, so
    /// the field's own earlier value is not sent.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
	    ExperienceRate = ServerSettings.Instance[Assets.Code.GameLogic.UI.Server.ServerSettings.F.ExperienceRate];
	    writer.Write(ServerSettings.Instance[Assets.Code.GameLogic.UI.Server.ServerSettings.F.ExperienceRate]);
	    writer.Write(MaxLevel);
	    writer.Write(FishSpawnsEnabled.Count);
	    foreach (var kvp in FishSpawnsEnabled)
	    {
		    writer.Write(kvp.Key);
		    writer.Write(kvp.Value.AllowBotSpawn? (byte)1 : (byte)0);
		    writer.Write(kvp.Value.AllowPlayerSpawn? (byte)1 : (byte)0);
		    // MinCount is sent as one byte and MaxCount and Price as ushort, so only 0–255 and
		    // 0–65535 arrive intact. E.g. MinCount 300 arrives as 44.
		    writer.Write((byte)kvp.Value.MinCount);
		    writer.Write((ushort)kvp.Value.MaxCount);
		    writer.Write((ushort)kvp.Value.Price);
	    }
    }

    public override void Deserialize(NetworkReader reader)
    {
	    // Starts from an empty dictionary, so received entries replace any earlier ones instead of
	    // merging.
	    _fishSpawnsEnabled = new Dictionary<string, FishSetting>();
	    ExperienceRate = reader.ReadSingle();
	    MaxLevel = reader.ReadInt32();
	    int size = reader.ReadInt32();
	    
	    for (int i = 0; i < size; i++)
	    {
		    string name = reader.ReadString();
		    // Only a byte equal to 1 reads back as true.
		    bool allowBot = reader.ReadByte() == 1;
		    bool allowPlayer = reader.ReadByte() == 1;
		    int min = reader.ReadByte();
		    int max = reader.ReadUInt16();
		    int price = reader.ReadUInt16();
		    _fishSpawnsEnabled.Add(name,new FishSetting(){AllowBotSpawn = allowBot,AllowPlayerSpawn = allowPlayer,MinCount = min,MaxCount = max,Price = price});
	    }	    
	    
	    
	    
    }
}
