namespace Lannetra.Components.BalloonControls
{
    /// <summary>
    /// Side of the balloon that carries the arrow; None draws the bubble without one.
    /// </summary>
    public enum ArrowSide
    {
        Left = 0,
        Right,
        Top,
        Bottom,
        None
    }
}
