/*
 * Queues actions to run on Unity's main loop: in the next frame, in the next physics step, or
 * after a delay. RunFrame and RunFixed queue only when the singleton already exists and drop the
 * action otherwise, while RunDelayed creates it if needed. Delayed actions run from a coroutine on
 * that instance.
 */
using Assets.Code.Generic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunOnUnity : Monosingleton<RunOnUnity> {
    /// <summary>
    /// The lists double as their own lock objects, so other threads can queue into them.
    /// </summary>
    private List<Action> OnNextFrame = new List<Action>();
    private List<Action> OnNextFixedUpdate = new List<Action>();
	
	// Update is called once per frame
	void Update () {
        // Frame actions run in whichever of Update or LateUpdate comes first. The queue is taken
        // and emptied under its lock before they run, so each action runs once, and one added
        // meanwhile, from any thread, runs in the next pass.
        if (OnNextFrame.Count > 0)
        {
            Action[] actions;
            lock (OnNextFrame)
            {
                actions = OnNextFrame.ToArray();
                OnNextFrame.Clear();
            }
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i]();
            }
        }
    }
    void LateUpdate()
    {
        // Picks up actions queued during this frame after Update ran, so they still run before the
        // frame ends; null entries are skipped here.
        if (OnNextFrame.Count > 0)
        {
            Action[] actions;
            lock (OnNextFrame)
            {
                actions = OnNextFrame.ToArray();
                OnNextFrame.Clear();
            }
            for (int i = 0; i < actions.Length; i++)
            {
                if (actions[i] != null)
                { actions[i](); }
            }
        }
    }
    void FixedUpdate()
    {
        // Actions queued while these run wait for the next fixed step.
        if (OnNextFixedUpdate.Count > 0)
        {
            Action[] actions;
            lock (OnNextFixedUpdate)
            {
                actions = OnNextFixedUpdate.ToArray();
                OnNextFixedUpdate.Clear();
            }
            for (int i = 0; i < actions.Length; i++)
            {
                actions[i]();
            }
        }
    }
    public static void RunFrame(Action a)
    {
        // Without an instance the action is silently dropped.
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
    public static Coroutine RunDelayed(float delay, Action a)
    {
        if (_instance == null)
        {
            Create();
        }
        // The coroutine belongs to the instance, so destroying its GameObject cancels the action;
        // the returned Coroutine can be passed to StopCoroutine.
        return _instance.StartCoroutine(_coroutineAction(a, delay));
    }
    static IEnumerator _coroutineAction(Action a, float delay)
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the action never runs.
        yield return new WaitForSeconds(delay);
        a();

    }
}
