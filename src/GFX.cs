/*
 * Singleton that indexes every GameObject prefab under Resources/Effects by name in Awake and
 * instantiates them on request. A duplicate prefab name throws during Awake, and an unknown name
 * in Spawn throws KeyNotFoundException.
 */
using Assets.Code.Generic;
using UnityEngine;
using System.Collections.Generic;

public class GFX : Monosingleton<GFX>
{
    private Dictionary<string, GameObject> _resources;

    protected override void Awake()
    {
        base.Awake();
        _resources = new Dictionary<string, GameObject>();
        GameObject[] prefabs = Resources.LoadAll<GameObject>("Effects");
        foreach (GameObject prefab in prefabs)
        {
            _resources.Add(prefab.name, prefab);
        }
    }

    public GameObject Spawn(string name, Vector3 position, Quaternion direction)
    {
        return (GameObject) Instantiate(_resources[name], position, direction);
    }

    /// <summary>
    /// Takes Euler angles in degrees and returns the instance, while the void overload below
    /// discards it.
    /// </summary>
    public GameObject Spawn1(string name, Vector3 position, Vector3 direction)
    {
        return Spawn(name, position, Quaternion.Euler(direction));
    }

    public void Spawn(string name, Vector3 position, Vector3 direction)
    {
        Spawn(name, position, Quaternion.Euler(direction));
    }
}
