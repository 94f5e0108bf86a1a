/*
 * During play it destroys its game object at Awake when the current game mode differs from Mode,
 * unless Mode is Sandbox. In the editor it names the object after its mode, and base Awake and
 * OnDestroy run only while playing.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;

public class ModeOnly : Assets.Code.Thing
{
    public Gameplay.Mode Mode;
    protected override void Awake()
    {
        if (Application.isPlaying)
        {
            base.Awake();
            if (Gameplay.Instance.GameMode != Mode && Mode != Gameplay.Mode.Sandbox) Destroy(gameObject);
        }
    }
    private void OnValidate()
    {
        name = "[" + Mode + "] only";
    }

    protected override void OnDestroy()
    {
        if (Application.isPlaying) base.OnDestroy();
    }
}
