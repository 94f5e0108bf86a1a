// Stand-in for tk2dUIItem (2D Toolkit): a clickable UI item. Plain, except that the host can click
// and hover it: it then raises its events and sends its message names to its target.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    /// <summary>Receives the SendMessageOn...MethodName messages.</summary>
    public GameObject sendMessageTarget;

    public string SendMessageOnDownMethodName = string.Empty;
    public string SendMessageOnReleaseMethodName = string.Empty;
    public string SendMessageOnClickMethodName = string.Empty;

    public bool isHoverEnabled;

    [NonSerialized] private bool _hovered;

    [field: NonSerialized] public event Action OnDown;
    [field: NonSerialized] public event Action OnRelease;
    [field: NonSerialized] public event Action OnClick;
    [field: NonSerialized] public event Action OnHoverOver;
    [field: NonSerialized] public event Action OnHoverOut;

    /// <summary>
    /// Host only (not in tk2d): a press and release on the item, as a real click on a live button:
    /// OnDown, OnRelease, then OnClick, each followed by its message. Does nothing, and returns
    /// false, while the item is disabled or its GameObject inactive.
    /// </summary>
    public bool SimulateClick()
    {
        if (!SimulatePress())
            return false;
        SimulateRelease();
        return true;
    }

    /// <summary>Host only (not in tk2d): the pointer goes down on a live item: OnDown and its message.</summary>
    public bool SimulatePress()
    {
        if (!isActiveAndEnabled)
            return false;
        Raise(OnDown, SendMessageOnDownMethodName);
        return true;
    }

    /// <summary>Host only (not in tk2d): the pointer comes up on the item after a press: OnRelease,
    /// then OnClick, each followed by its message.</summary>
    public void SimulateRelease()
    {
        Raise(OnRelease, SendMessageOnReleaseMethodName);
        Raise(OnClick, SendMessageOnClickMethodName);
    }

    /// <summary>Host only (not in tk2d): the pointer enters the item; raises OnHoverOver once.</summary>
    public bool SimulateHoverOver()
    {
        if (!isHoverEnabled || !isActiveAndEnabled || _hovered)
            return false;
        _hovered = true;
        Raise(OnHoverOver, null);
        return true;
    }

    /// <summary>Host only (not in tk2d): the pointer leaves the item; raises OnHoverOut after a hover over.</summary>
    public bool SimulateHoverOut()
    {
        if (!_hovered)
            return false;
        _hovered = false;
        Raise(OnHoverOut, null);
        return true;
    }

    private void Raise(Action handler, string methodName)
    {
        if (handler != null)
            handler();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
            sendMessageTarget.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }
}
