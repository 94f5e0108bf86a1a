using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens run as coroutines: each frame the step callback gets the eased value, the last step gets
/// the end value exactly, then done runs. Timed with unscaled time, so UI tweens also run while the
/// game is paused.
/// </summary>
public static class Ease
{
    public static IEnumerator _Vector3(Vector3 from, Vector3 to, float time, EaseType type, Action<Vector3> step, Action done = null)
    {
        for (float elapsed = 0f; elapsed < time; elapsed += Time.unscaledDeltaTime)
        {
            step(Vector3.LerpUnclamped(from, to, Evaluate(type, elapsed / time)));
            yield return null;
        }
        step(to);
        if (done != null)
            done();
    }

    public static IEnumerator _Colors(Color from, Color to, float time, EaseType type, Action<Color> step, Action done = null)
    {
        for (float elapsed = 0f; elapsed < time; elapsed += Time.unscaledDeltaTime)
        {
            step(Color.Lerp(from, to, Evaluate(type, elapsed / time)));
            yield return null;
        }
        step(to);
        if (done != null)
            done();
    }

    /// <summary>
    /// Maps the elapsed fraction t (0..1) to the eased fraction of the way from start to end.
    /// </summary>
    private static float Evaluate(EaseType type, float t)
    {
        t = Mathf.Clamp01(t);
        switch (type)
        {
            case EaseType.InOut:
                float u = 2f - 2f * t;
                return t < 0.5f ? 4f * t * t * t : 1f - u * u * u / 2f;
            default:
                return t;
        }
    }
}
