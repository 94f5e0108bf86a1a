/*
 * Adds no behaviour: its Start and Update bodies are empty.
 */
using Assets.Code.UI;
using UnityEngine;


public class EarlyAccessNote : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
