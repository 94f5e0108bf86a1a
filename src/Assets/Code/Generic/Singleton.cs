/*
 * Empty MonoBehaviour base that both singleton generics constrain T to.
 */
using UnityEngine;

namespace Assets.Code.Generic
{
    public class Singleton : MonoBehaviour
    {
    }
}
