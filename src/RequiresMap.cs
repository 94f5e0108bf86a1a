using UnityEngine;

/// <summary>
/// This is used by scripts that use custom terrain.
/// </summary>
public class RequiresMap : MonoBehaviour {
  /// <summary>
  /// Map this object belongs to; compared by name, so it must match the map name exactly.
  /// </summary>
  public string MapName = "Alpha map";
}
