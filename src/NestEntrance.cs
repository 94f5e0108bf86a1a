/*
 * Empty marker component; Nest creates one as its child to mark the entrance position.
 */
using UnityEngine;

public class NestEntrance : MonoBehaviour
{

}
