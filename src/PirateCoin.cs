/*
 * Tracks live coins in the static amount, which Awake increments and OnDestroy decrements. Each
 * coin subscribes a handler to the static DestroyAllCoins and removes it on destroy. Invoking
 * DestroyAllCoins therefore destroys every coin that is still subscribed and enabled. FixedUpdate
 * adds extra downward acceleration, and the Scale setter clamps size and sets mass.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things;
using UnityEngine;
using UnityEngine.Networking;

public class PirateCoin : ActiveThing {
    public static int amount = 0;

    public static System.Action DestroyAllCoins;
    private System.Action _destroyThis;

    protected override void Awake()
    {
        base.Awake();

        amount++;
        // Each coin subscribes a handler until its OnDestroy; the null check skips a coin already
        // destroyed this frame.
        _destroyThis = () => {
            if (this != null && enabled)
                Destroy(this.gameObject);
        };
        DestroyAllCoins += _destroyThis;
    }

    protected override void Start()
    {
        base.Start();

        // The Scale setter sets mass to 0.01, so the final mass depends on whether Start or a
        // Scale assignment runs last.
        rigidbody.mass = 0.1f;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        amount--;
        DestroyAllCoins -= _destroyThis;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        rigidbody.AddForce(Vector3.down, ForceMode.Acceleration);
    }

    public override float Scale
    {
        get
        {
            return _scale;
        }
        set
        {
            // Scale is clamped to 0.1–50 and applied uniformly to the transform. The Rigidbody is
            // fetched here if Scale is set before rigidbody exists.
            _scale = Mathf.Clamp(value, 0.1f, 50f);

            if (rigidbody == null)
                rigidbody = GetComponent<Rigidbody>();

            rigidbody.mass = 0.01f;

            transform.localScale = new Vector3(_scale, _scale, _scale);
        }
    }
}
