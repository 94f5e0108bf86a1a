/*
 * Shows a world-space marker on one ActiveThing: it follows the thing, turns toward the in-game
 * camera, spins its sprite and shows the thing's name and its distance from the player's entity.
 * Assigning Thing shows the marker and sizes it, and assigning null hides it. Awake stores the
 * component in the static Instance.
 */
using UnityEngine;

public class Target : MonoBehaviour {

    public static Target Instance;
    [SerializeField]
    private tk2dTextMesh distanceTextMesh;
    [SerializeField]
    private tk2dTextMesh nameTextMesh;
    [SerializeField]
    private Transform Sprite;
    [SerializeField]
    private Transform Arrow;


    private void Awake()
    {
        Instance = this;
    }
    public Assets.Code.ActiveThing Thing
    {
        get
        {
            return _thing;
        }
        set
        {
            // Reassigning the same thing does nothing, so the name and scale are set only on a
            // change.
            if (_thing != value)
            {
                _thing = value;
                if (value != null)
                {
                    nameTextMesh.text = value.name;
                    gameObject.SetActive(true);
                    // x is negated, mirroring the marker. Size is the thing's Scale × 1.1 for Food
                    // or × 0.6 otherwise; for example, Food of Scale 2 gives 2.2.
                    transform.localScale = new Vector3(-1, 1, 1) * (_thing.Scale * (Thing is Assets.Code.Things.Food ? 1.1f : 0.6f));
                }
                else
                {
                    gameObject.SetActive(false);
                }
            
            } 
        }
    }
    private Assets.Code.ActiveThing _thing;

    private void Update()
    {
        if (Assets.Code.GameLogic.InGameCamera.Instance != null)
        {
            transform.LookAt(Assets.Code.GameLogic.InGameCamera.Instance.transform);
        }

        if (Thing != null)
        {
            transform.position = Thing.transform.position;
            // Spins the sprite at 30 degrees per second.
            Sprite.transform.localEulerAngles += new Vector3(0, 0, 30) * Time.deltaTime;
            if (Assets.Code.PlayerController.Instance != null)
                distanceTextMesh.text = (int)(Vector3.Distance(Assets.Code.PlayerController.Instance.CurrentLivingEntity.transform.position, Thing.transform.position) * 100) / 100f + "m";
        }
    }
}
