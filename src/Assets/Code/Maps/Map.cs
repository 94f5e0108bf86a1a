namespace Assets.Code.Maps
{
  using System.Collections.Generic;
  using Assets.Code.Generic;
  using Assets.Code.GameLogic;
  using Assets.Code.GameLogic.Audio;
  using Assets.Code.GameLogic.Things;
  using Assets.Code.GameLogic.UI.Server;
  using Assets.Code.UI;
  using UnityEngine;
  using Light = UnityEngine.Light;
  using Settings = Assets.Code.UI.Settings;
  using Assets.Code.GameLogic.UI.Settings;

  [ExecuteInEditMode]
  public class Map : MonoBehaviour
  {
    /// <summary>
    /// Gets the single instance of a map
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static Map Instance { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether this map is being hosted.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is hosting; otherwise, <c>false</c>.
    /// </value>
    public bool isHosting { get; set; }

    /// <summary>
    /// The root of the quad tree
    /// </summary>
    public MapQuadTree Root;

    /// <summary>
    /// The sun from this map
    /// </summary>
    public Light Sun;

    /// <summary>
    /// The private field of all the things.
    /// </summary>
    [SerializeField] private MonoBehaviour[] _things;

    /// <summary>
    /// All the things
    /// </summary>
    public MonoBehaviour[] Things
    {
      get { return _things; }
    }

    /// <summary>
    /// The NPC spawns of this map
    /// </summary>
    public List<NPCSpawn> NpcSpawns;

    /// <summary>
    /// The fog color.
    /// </summary>
    public Color FogColor;

    /// <summary>
    /// The water color.
    /// </summary>
    public Color WaterColor;

    /// <summary>
    /// The current amount of fish
    /// </summary>
    [Range(0.1f, 50f)]
    public float FishAmount = 1f;

    /// <summary>
    /// The current fog density
    /// </summary>
    [Range(0.66f, 15f)]
    public float FogDensity = 1f;

    /// <summary>
    /// The maximum depth you can go in this map
    /// </summary>
    [Range(5f, 500f)]
    public float MaxDepth = 40f;

    /// <summary>
    /// The lightness of the environment
    /// </summary>
    [Range(0.5f, 2f)]
    public float Lightness = 1f;

    /// <summary>
    /// The dictionary with active spawns
    /// </summary>
    [HideInInspector]
    public Dictionary<LivingEntity, List<NPCSpawn>> ActiveSpawns { get; private set; }

    /// <summary>
    /// Containing all active things
    /// </summary>
    public List<ActiveThing> ActiveThings = new List<ActiveThing>();

    /// <summary>
    /// The sun color
    /// </summary>
    public Color SunColor { get; set; }

    /// <summary>
    /// Is this a koridor map?
    /// </summary>
    public bool IsKoridor;

    /// <summary>
    /// The start camera root to position the camera at.
    /// </summary>
    public Transform StartCameraRoot;

    /// <summary>
    /// Is this Halloween?
    /// </summary>
    public bool IsHalloween;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
      // Each slot index doubles as the ID given to a thing, so at most 16000 things can be
      // registered at once. The array is rebuilt on every Awake, which also runs in the editor.
      _things = new MonoBehaviour[16000];
      Instance = this;

      // These registries are static, so resetting them here keeps nests from an earlier map out of
      // this one.
      Nest.TotalNests = new List<Nest>();
      Nest.AllNests = new Dictionary<System.Type, List<Nest>>();

      // Awake also runs in edit mode, so managers and walls are only created while playing.
      if (Application.isPlaying)
      {
        if (!InGameCamera.Exists) InGameCamera.Create();
        if (!UICamera.Exists) UICamera.Create();
        if (!Settings.Controls.Exists) Settings.Controls.Create();
        if (!GFX.Exists) GFX.Create();
        // Gameplay has to exist before the spawn loop below, because the loop reads its GameMode.
        if (!Gameplay.Exists) Gameplay.Create();
        if (!ServerSettings.Exists) ServerSettings.Create();
        if (!Audiomanager.Exists) Audiomanager.Create();

        ActiveSpawns = new Dictionary<LivingEntity, List<NPCSpawn>>();
        foreach (NPCSpawn spawn in NpcSpawns)
        {
          if(spawn == null) continue;
          // Spawns set to Always are kept in every game mode, and the rest only in the matching
          // one.
          if (spawn.Mode != Gameplay.Mode.ALL && spawn.Mode != Gameplay.Instance.GameMode) continue;

          // Spawns are grouped by their fish, with one list per fish.
          if(!ActiveSpawns.ContainsKey(spawn.fish)) ActiveSpawns.Add(spawn.fish, new List<NPCSpawn>());
          ActiveSpawns[spawn.fish].Add(spawn);
        }

        // Four walls of height 200 are added around Root's area, placed in its local space. With
        // size (100, 80), the left wall spans x -100..0, the right x 100..200, the near one z
        // -80..0 and the far one z 80..160.
        Vector2 size = Root._size;
        BoxCollider boxNear = Root.gameObject.AddComponent<BoxCollider>();
        boxNear.size = new Vector3(size.x * 2, 200, size.y);
        boxNear.center = new Vector3(0, 0, -size.y / 2);

        BoxCollider boxLeft = Root.gameObject.AddComponent<BoxCollider>();
        boxLeft.size = new Vector3(size.x, 200, size.y * 2);
        boxLeft.center = new Vector3(-size.x / 2, 0, 0);

        BoxCollider boxRight = Root.gameObject.AddComponent<BoxCollider>();
        boxRight.size = new Vector3(size.x, 200, size.y * 2);
        boxRight.center = new Vector3(size.x + size.x / 2, 0, 0);

        BoxCollider boxFar = Root.gameObject.AddComponent<BoxCollider>();
        boxFar.size = new Vector3(size.x * 2, 200, size.y);
        boxFar.center = new Vector3(0, 0, size.y + size.y / 2);
      }

      // This runs in both modes, so Sun must be assigned even in the editor.
      SunColor = Sun.color;
    }

    /// <summary>
    /// Add the specified thing.
    /// </summary>
    public void Add(Thing thing)
    {
      // The lowest free slot is taken, so IDs freed by Remove are reused.
      int tID = -1;

      for (int i = 0; i < _things.Length; i++)
      {
        if (_things[i] == null)
        {
          tID = i;
          break;
        }
      }

      // When every slot is full, the thing is destroyed and gets no ID.
      if (tID == -1 || tID > _things.Length - 1)
      {
        Destroy(thing.gameObject);
        return;
      }

      thing.ID = tID;
      _things[tID] = thing;
    }

    /// <summary>
    /// Add the specified thing.
    /// </summary>
    public void Add(ActiveThing thing)
    {
      int tID = -1;

      for (int i = 0; i < _things.Length; i++)
      {
        if (_things[i] == null)
        {
          tID = i;
          break;
        }
      }

      if (tID == -1 || tID > _things.Length - 1)
      {
        Destroy(thing.gameObject);
        return;
      }

      thing.ID = tID;
      _things[tID] = thing;

      ActiveThings.Add(thing);
    }


    /// <summary>
    /// Remove the specified thing
    /// </summary>
    public void Remove(Thing thing)
    {
      // An out-of-range ID only logs an error, and the array is left untouched.
      if (_things.Length <= thing.ID || thing.ID < 0)
      {
        Debug.LogError("removing thing with wrong id: " + thing.ID);
        return;
      }
      _things[thing.ID] = null;
    }

    /// <summary>
    /// Remove the specified thing
    /// </summary>
    public void Remove(ActiveThing thing)
    {
      if (_things.Length <= thing.ID || thing.ID < 0)
      {
        Debug.LogError("removing thing with wrong id: " + thing.ID);
        // The thing still leaves ActiveThings even when its ID is out of range.
        ActiveThings.Remove(thing);
        return;
      }
      _things[thing.ID] = null;
      ActiveThings.Remove(thing);
    }
  }
}
