using Assets.Code.Generic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-persistent runner for actions queued from elsewhere; queued actions run once and are then
/// dropped.
/// </summary>
public class RunOnUnity : Monosingleton<RunOnUnity> {
    private List<Action> OnNextFrame = new List<Action>();
    private List<Action> OnNextFixedUpdate = new List<Action>();
	
	// Update is called once per frame
	void Update () {
        // Frame actions run in whichever of Update or LateUpdate comes first, and the queue is
        // then replaced, so each action runs once. Items added during the loop are picked up
        // because Count is reread.
        if (OnNextFrame.Count > 0)
        {
            for (int i = 0; i < OnNextFrame.Count; i++)
            {
                OnNextFrame[i]();
            }
            // The swap happens after running, so an action added from another thread between the
            // loop end and this lock is lost.
            lock (OnNextFrame)
            {
                OnNextFrame = new List<Action>();
            }
        }
    }
    void LateUpdate()
    {
        if (OnNextFrame.Count > 0)
        {
            for (int i = 0; i < OnNextFrame.Count; i++)
            {
                if (OnNextFrame[i] != null)
                { OnNextFrame[i](); }
            }
            lock (OnNextFrame)
            {
                OnNextFrame = new List<Action>();
            }
        }
    }
    void FixedUpdate()
    {
        if (OnNextFixedUpdate.Count > 0)
        {
            for (int i = 0; i < OnNextFixedUpdate.Count; i++)
            {
                OnNextFixedUpdate[i]();
            }
            lock (OnNextFixedUpdate)
            {
                OnNextFixedUpdate = new List<Action>();
            }
        }
    }
    /// <summary>
    /// Silently does nothing when no instance exists, unlike RunDelayed, which creates one.
    /// </summary>
    public static void RunFrame(Action a)
    {
        if (_instance != null)
        {
            lock (_instance.OnNextFrame)
            {
                _instance.OnNextFrame.Add(a);
            }
        }
    }
    public static void RunFixed(Action a)
    {
        if (_instance != null)
        {
            lock (_instance.OnNextFixedUpdate)
            {
                _instance.OnNextFixedUpdate.Add(a);
            }
        }
    }
    /// <summary>
    /// The delay uses scaled time, so a time scale of zero holds the action indefinitely; the
    /// coroutine stops if the runner is destroyed.
    /// </summary>
    public static Coroutine RunDelayed(float f, Action a)
    {
        if (_instance == null)
        {
            Create();
        }
        return _instance.StartCoroutine(_coroutineAction(a, f));
    }
    static IEnumerator _coroutineAction(Action a, float delay)
    {
        yield return new WaitForSeconds(delay);
        a();

    }
}
