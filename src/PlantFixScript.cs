/*
 * An empty MonoBehaviour marked to also run in edit mode; it defines no behavior of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlantFixScript : MonoBehaviour {

}
