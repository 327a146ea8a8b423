namespace DragonBones
{
    /// <summary>
    /// Members without explicit values are numbered zero upward in order.
    /// </summary>
    public enum TweenType
    {
        None,   // Will not have tween.
        Line,   // Line easing. (Default)
        Curve,  // Curve easing.
        QuadIn,
        QuadOut,
        QuadInOut
    }
}
