/*
 * Makes a tail bone lag behind its own motion. Each LateUpdate records the bone's current rotation
 * in a history of memory rotations and turns the bone partly toward the oldest one. Start
 * registers the tail with its parent LivingEntity, and OnEnable fills the history with the current
 * rotation so no stale lag shows. Sprinting cuts the lag strength to a tenth.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Passives;
using Assets.Code.GameLogic.Things.Group;
using UnityEngine;

public class Tail : MonoBehaviour
{
    [HideInInspector] 
    public LivingEntity Thing;
    private Quaternion Default;
    
    protected Quaternion[] rotations;
    private float Lerp;
    protected float subStrenght;

    public Vector3 lookVector = new Vector3(0, 1, 0);
    public Vector3 directionVector = new Vector3(0, 0, 1);

    public float MaxDegree = 45f;
    public float strenght = 0.75f;
    public int memory = 10;
    
    // Start is called before the first frame update
    void Start()
    {
        Thing = GetComponentInParent<LivingEntity>();

        if(Thing == null)
            return;
            
        Thing.AddTail(this);

        Default = transform.rotation;
    }
    
    void OnEnable()
    {
        if (rotations == null)
            rotations = new Quaternion[memory];
        
        for (int i = 0; i < memory; i++)
            rotations[i] = transform.rotation;
    }

    protected virtual void LateUpdate()
    {
        if (Thing != null && !Thing.Dead && !Thing.Stunned)
        {
            SubStrenghtCalculation();

            var rot = transform.rotation;

            Push();

            rotations[0] = rot;

            FinalRoatation(rot);
        }
    }

    protected virtual void SubStrenghtCalculation()
    {
        // Strength changes by 3 per second, so a drop from 0.75 to 0.075 takes about 0.22 s.
        if (Thing.IsSprinting)
            subStrenght = Mathf.MoveTowards(subStrenght, strenght * 0.1f, Time.deltaTime * 3);
        else
            subStrenght = Mathf.MoveTowards(subStrenght, strenght, Time.deltaTime * 3);
    }

    protected virtual void FinalRoatation(Quaternion rot)
    {
        // The bone turns toward the rotation memory − 1 frames back by at most MaxDegree, and
        // subStrenght blends that turn in: strenght 0.75 gives 75% of it, or 7.5% while sprinting.
        transform.rotation = Quaternion.Lerp(rot, Quaternion.RotateTowards(rot, rotations[memory - 1], MaxDegree),
            subStrenght);
    }

    void Push()
    {
        // Shifting from the end backwards moves each entry one slot older without overwriting one
        // not yet copied.
        for (int i = memory - 1; i >= 1; i--)
            rotations[i] = rotations[i - 1];
    }   
}
