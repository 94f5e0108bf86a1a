using UnityEngine;

namespace Assets.Code.GameLogic.Things.Referencing
{
  /// <summary>
  /// Note 'path' this is used for serialization!
  /// </summary>
  public class ResourceReference : MonoBehaviour
  {
    /// <summary>
    /// Prefab this reference points at; the serialized form is carried by path, not by this field.
    /// </summary>
    public GameObject Prefab;
    public string path = "none";
  }

}
