/*
 * Declares a MonoBehaviour whose Start and Update run no code.
 */
using UnityEngine;

public class ChristmasTree : MonoBehaviour
{
    void Start()
    {
	
    }
    void Update()
    {
	
    }
}
