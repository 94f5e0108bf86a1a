using System;
using Assets.Code.GameLogic.Things;
using UnityEngine;
using UnityEngine.Networking;
namespace Assets.Code.GameLogic.Things
{
  /// <summary>
  /// This is a food... for insanity.
  /// </summary>
  public class Rum:ActiveThing
  {
    //Rum might be extremely abundand, I don't want to FindGameObjects for everyone of them. Manual counter
    public static int amount;

    /// <summary>
    /// Destroy all rum in the world.
    /// </summary>
    public static Action DestroyAllRum;
    private Action _destroyThis;
    protected override void Awake()
    {
      base.Awake();
      // Counted by hand so the total is known without searching the scene; must pair with the
      // decrement in OnDestroy.
      amount++;
      _destroyThis = () =>
      {
        // The null check skips a bottle already destroyed this frame, before its OnDestroy has
        // unsubscribed it.
        if (this!=null) Destroy(gameObject);
      };
      DestroyAllRum += _destroyThis;
    }

    protected override void Start()
    {
      base.Start();
      // Start sets the mass to 0.1, while the Scale setter sets 0.01; whichever runs last wins.
      rigidbody.mass = 0.1f;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      amount--;
      DestroyAllRum -= _destroyThis;
    }

    public override float Scale
    {
      get { return _scale; }
      set
      {
        // Scale is clamped to 0.1..50, so a zero or negative value becomes 0.1.
        _scale = Mathf.Clamp(value, 0.1f, 50f);
        // Scale can be set before Start has cached the rigidbody, so it is fetched here.
        if (rigidbody == null)
          rigidbody = GetComponent<Rigidbody>();
        rigidbody.mass = 0.01f;
        transform.localScale = new Vector3(_scale, _scale, _scale);
      }
    }
  }
}
