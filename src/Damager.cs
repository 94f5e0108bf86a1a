/*
 * MonoBehaviour with empty Start and Update methods.
 */
using UnityEngine;

public class Damager : MonoBehaviour {
    void Start ()
    {
    }

    void Update ()
    {
    }
}
