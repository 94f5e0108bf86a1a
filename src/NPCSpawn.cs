/*
 * Marks where an NPC of one game mode spawns. In the editor, enabling it adds it once to
 * Map.Instance.NpcSpawns, and it draws a translucent sphere of radius range and names itself after
 * the mode and fish. The base Awake and OnDestroy run only during play.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

[ExecuteInEditMode]
public class NPCSpawn : Assets.Code.Thing
{
    public Assets.Code.LivingEntity fish;
    public Gameplay.Mode Mode;
    public float range = 1.0f;

    protected override void Awake()
    {
        if (Application.isPlaying) base.Awake();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 1, 0.5f);
        Gizmos.DrawSphere(transform.position, range);
    }

    public void OnEnable()
    {
        if (!Application.isPlaying)
            if (Assets.Code.Maps.Map.Instance!=null)
            {
                if(!Assets.Code.Maps.Map.Instance.NpcSpawns.Contains(this))
                    Assets.Code.Maps.Map.Instance.NpcSpawns.Add(this);
                // List.Remove drops only the first null entry per call.
                Assets.Code.Maps.Map.Instance.NpcSpawns.Remove(null);
            }
    }

    private void OnValidate()
    {
        if (fish != null) name = "[" + Mode + "] " + fish.name + " Spawn";
    }

    protected override void OnDestroy()
    {
        if (Application.isPlaying) base.OnDestroy();
    }
}
