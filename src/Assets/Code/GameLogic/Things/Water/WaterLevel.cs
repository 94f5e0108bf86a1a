/*
 * Marks the water surface. Each physics step publishes this object's height as
 * ActiveThing.WaterLevel, and Start stores the object in the static Instance. When a rigidbody
 * carrying a LivingEntity crosses the trigger, it spawns a splash at the surface, adds a trailing
 * effect when the body is moving down, and plays a crossing sound.
 */
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.UI.Settings;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.Audio;
namespace Assets.Code.GameLogic.Things.Water
{
    public class WaterLevel : MonoBehaviour
    {
        public GameObject Upper;
        public GameObject Bottom;
        public static WaterLevel Instance;

        private void Start()
        {
            Instance = this;
        }
        private void OnDestroy()
        {
        }
        private void FixedUpdate()
        {
            ActiveThing.WaterLevel = transform.position.y;

        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody != null)
            {
                LivingEntity entity = other.attachedRigidbody.GetComponent<LivingEntity>();
                if (entity != null)
                {
                    Vector3 position = entity.transform.position;

                    GameObject splash = GFX.Instance.Spawn("SplashEffect10", new Vector3(position.x, ActiveThing.WaterLevel + 0.1f, position.z), Quaternion.LookRotation(Vector3.up));
                    splash.transform.localScale = entity.transform.localScale;

                    if (other.attachedRigidbody.velocity.y < 0)
                    {
                        GameObject downfall = GFX.Instance.Spawn("Downfall", new Vector3(position.x, ActiveThing.WaterLevel, position.z), Quaternion.LookRotation(Vector3.up));
                        // Parented to the entity so it follows it. Setting local scale to one and
                        // local rotation to identity after parenting makes it take on the entity's
                        // size and orientation.
                        downfall.transform.parent = entity.transform;

                        downfall.transform.localScale = Vector3.one;
                        downfall.transform.localRotation = Quaternion.identity;
                    }




                    // The sound name joins direction and camera side, where DOWN means the camera
                    // is above the water plane.
                    string crossing = (other.attachedRigidbody.velocity.y > 0) ? "Exit" : "Enter";
                    string side = (InGameCamera.Instance.transform.position.y > transform.position.y) ? "DOWN" : "UP";
                    // Volume is mass / 4 clamped to 0.33–0.5; for example, mass 1 gives 0.33 and
                    // any mass from 2 up gives 0.5.
                    Audiomanager.Instance.PlaySoundEffect(crossing + "Water" + side, position, Mathf.Clamp(other.attachedRigidbody.mass / 4, 0.33f, 0.5f),false);
                }
            }
        }
    }
}
