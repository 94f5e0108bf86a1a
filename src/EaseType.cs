/// <summary>
/// The curve an Ease tween follows from its start value to its end value.
/// </summary>
public enum EaseType
{
    /// <summary>Cubic: starts slowly, speeds up to the middle, slows down at the end.</summary>
    InOut
}
