/*
 * Draws a white debug ray along each contact normal when this object's collider starts touching
 * another.
 */
using UnityEngine;

public class Jaw : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            Debug.DrawRay(contact.point, contact.normal, Color.white);
        }
    }
}
